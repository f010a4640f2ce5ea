/*
 * Collects the distinct variables declared by a set of design items, sending each item by its
 * concrete type to a GetVariables overload that builds Variable records. Group and layout items
 * call back into GetVariableItems over their nested items, so variables inside nested containers
 * are gathered too. A text item yields its in-string placeholders if it has any, otherwise its
 * {{name}} interpolation tokens, otherwise a whole-text variable when it is marked as variable.
 * Results are merged in item order, and a later variable with the same name and type as an earlier
 * one is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.ServiceBase;
using Dalrivex.DesignEditor.ServiceBase.Helpers;

using BarcodeItem = Dalrivex.DesignAtoms.Model.Items.BarcodeItem;
using GroupItem = Dalrivex.DesignAtoms.Model.Items.GroupItem;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class VariableItemsHandler
    {
        private readonly IItemHandlerFactory _itemHandlerFactory;

        public VariableItemsHandler(IItemHandlerFactory itemHandlerFactory)
        {
            this._itemHandlerFactory = itemHandlerFactory;                  
        }

        public IEnumerable<Variable> GetVariableItems(IEnumerable<BaseItem> items)
        {
            var variableItems = new System.Collections.Generic.List<Variable>();

            foreach (var item in items)
            {
                List<Variable> itemVariables;
                // BaseTextItem is tested first, so any text-derived item takes the text rules even
                // if it also matches a later check.
                if (item is BaseTextItem)
                {
                    itemVariables = GetVariables((BaseTextItem)item);

                }
                else if (item is PlaceholderItem)
                {
                    itemVariables = GetVariables((PlaceholderItem)item);
                }

                else if (item is BarcodeItem)
                {
                    itemVariables = GetVariables((BarcodeItem)item);
                }

                else if (item is ImageItem)
                {
                    itemVariables = GetVariables((ImageItem)item);
                }

                else if (item is LayoutItem)
                {
                    itemVariables = GetVariables((LayoutItem)item);
                }
                else if (item is GroupItem)
                {
                    itemVariables = GetVariables((GroupItem)item);
                }
                else
                {
                    itemVariables = GetVariables(item);
                }

                // A null result from an overload means the item declares no variables, and it is
                // skipped like an empty list.
                if(itemVariables != null && itemVariables.Any())
                {
                    itemVariables.ForEach(variable =>
                    {
                        // Duplicates are matched on both Name and Type, and the first one wins:
                        // two variable text items named "Title" give one Text variable, while a
                        // text and an image both named "Logo" give two.
                        if (!variableItems.Exists(savedVariable => savedVariable.Name == variable.Name && savedVariable.Type == variable.Type))
                        {
                            variableItems.Add(variable);
                        }
                    });
                }                
            }

            return variableItems;
        }

        public List<Variable> GetVariables(GroupItem item)
        {
            // The cast holds because GetVariableItems builds and returns a List<Variable>; nested
            // items are passed with true.
            return (List<Variable>)GetVariableItems(item.GetNestedItems(true));
        }

        public List<Variable> GetVariables(LayoutItem item)
        {
            // The handler the factory returns for a layout item is cast to LayoutItemHandler, so
            // any other handler type throws InvalidCastException here.
            var layoutItems = ((LayoutItemHandler)_itemHandlerFactory.CreateItemHandler(item)).GetSortedItems();
            if (layoutItems != null)
            {
                // Reverse works in place on the sorted list; since the first duplicate wins, this
                // order decides which same-named variable is kept and the order of the output.
                layoutItems.Reverse();
                return (List<Variable>)GetVariableItems(layoutItems);
            }
            // With no sorted items from the handler, the layout is collected as an ordinary group
            // over its nested items.
            return GetVariables((GroupItem)item);
        }

        public List<Variable> GetVariables(BaseTextItem item)
        {
            // Placeholders take precedence: when present they alone define the variables, and
            // interpolation tokens and IsVariable are ignored.
            if (IsInStringPlaceholder(item))
            {
                return new List<Variable>(
                    item.Placeholders.Select(placeholder =>
                    {
                        // The value is used when it is non-empty, else the placeholder name; e.g.
                        // Name "first" with an empty Value gives InString("first", "first").
                        var name = !string.IsNullOrEmpty(placeholder.Value) ? placeholder.Value : placeholder.Name;
                        return new Variable.InString(placeholder.Name, name);
                    }).ToList()
                );
            }

            // An empty list means no tokens were found, so the item falls through to the
            // IsVariable check.
            var interpolationVariables = GetInterpolationVariables(item);
            if (interpolationVariables != null && interpolationVariables.Any())
            {
                return interpolationVariables;
            }

            if (item.IsVariable)
            {
                var textVariable = new Variable.Text(item.Name, item.Text);
                return new List<Variable> { textVariable };
            }
            return null;
        }

        public List<Variable> GetVariables(PlaceholderItem item)
        {

            // Only the placeholder's own IsVariable flag matters; its content is not checked for
            // one.
            if (!item.IsVariable) return null;

            Variable variable;
            if (item.Content is BarcodeItem barcodeItem)
            {
                // true bypasses the barcode's own IsVariable flag, so a variable placeholder
                // always describes its barcode content.
                variable = GetVariables(barcodeItem, true)[0] is Variable.Barcode barcodeVariable ? barcodeVariable.ToBarcodePlaceholder(item.Name) : null;
            }
            else
            {
                // Any content other than a barcode, including none, is reported as an image
                // placeholder.
                variable = new Variable.ImagePlaceholder(item.Name, null);
            }

            return new List<Variable> { variable };
        }

        public List<Variable> GetVariables(BarcodeItem barcodeItem, bool ignoreIsVariableMarker = false)
        {
            // By default a barcode needs IsVariable set; the format and subtype enums are sent as
            // their names.
            if (!ignoreIsVariableMarker && !barcodeItem.IsVariable) return null;
            return new List<Variable>
                   {
                       new Variable.Barcode(barcodeItem.Name, barcodeItem.BarcodeFormat.ToString(), barcodeItem.BarcodeSubType.ToString(),
                                            barcodeItem.BarcodeContent)
                   };
        }

        public List<Variable> GetVariables(ImageItem item)
        {
            if (!item.IsVariable) return null;
            return new List<Variable> { new Variable.Image(item.Name, null) };
        }

        /// <summary>
        /// Fallback for item types that carry no variables; the caller reads null as none.
        /// </summary>
        public List<Variable> GetVariables(BaseItem item)
        {
            return null;
        }

        /// <summary>
        /// The lazy (.*?) stops at the first closing braces, so "{{a}} and {{b}}" gives "a" and "b"
        /// rather than one token. The inner text is kept as written, so "{{ x }}" gives " x ".
        /// </summary>
        private static Regex InterpolationRegex = new Regex(@"\{\{(.*?)\}\}");

        public List<Variable> GetInterpolationVariables(BaseTextItem item)
        {
            // Returns null for placeholder-bearing text, matching the precedence in
            // GetVariables(BaseTextItem).
            if (IsInStringPlaceholder(item)) return null;

            var interpolationVariables = new List<Variable>();
            // Text that is valid XML is unescaped first, so braces written as escaped characters
            // are still matched as tokens.
            var itemText = TextUtils.IsValidXml(item.Text) ? XmlUtils.XmlUnescape(item.Text) : item.Text;
            var matches = InterpolationRegex.Matches(itemText);

            foreach (Match match in matches)
            {
                // A token repeated in the same text is added each time; GetVariableItems removes
                // the repeats.
                var name = match.Groups[1].Value;
                interpolationVariables.Add(new Variable.InString(name, name));
            }
            
            return interpolationVariables; 
        }

        public bool IsInStringPlaceholder(BaseItem item)
        {
            return item is BaseTextItem textItem && textItem.Placeholders.Any();
        }
    }
}
