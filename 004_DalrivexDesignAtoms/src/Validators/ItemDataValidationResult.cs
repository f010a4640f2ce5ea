/*
 * Validation result tied to one item, recording the item name to report and a variable-type label
 * derived from the item's class and text content.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Validators
{
    public class ItemDataValidationResult : ValidationResult
    {
        public string ItemName;
        public string ItemVariableType;

        public ItemDataValidationResult(string itemName, bool error, string errorMessage = null) : base(error, errorMessage)
        {
            Error = error;
            ErrorMessage = errorMessage;
            ItemName = itemName;
            // Built from a bare name there is no item to inspect, so the type label is
            // "Undefined".
            ItemVariableType = "Undefined";
        }

        public ItemDataValidationResult(BaseItem item, bool error, string errorMessage = null) : base(error, errorMessage)
        {
            Error = error;
            ErrorMessage = errorMessage;
            // A ContentItem inside a placeholder reports under its placeholder's name; any other
            // item reports under its own name.
            ItemName = ((item as ContentItem)?.ParentPlaceholder != null) ? ((ContentItem)item).ParentPlaceholder.Name : item.Name;
            ItemVariableType = GetItemVariableType(item);
        }

        /// <summary>
        /// Cases are tried in order and the first match wins; any item that is not an image,
        /// placeholder or text item throws.
        /// </summary>
        private string GetItemVariableType(BaseItem item)
        {
            switch (item)
            {
                case ImageItem _:
                    return "Image";
                case PlaceholderItem placeholderItem:
                    // A placeholder with a barcode format set counts as a barcode placeholder;
                    // without one it counts as an image placeholder.
                    return placeholderItem.BarcodeFormat.HasValue ? "BarcodePlaceholder" : "ImagePlaceholder";
                case BaseTextItem baseTextItem:
                    // Text that parses as XML is unescaped before the search, so escaped markup is
                    // matched as plain text.
                    var itemText = Model.Utils.TextUtils.IsValidXml(baseTextItem.Text) ? XmlUtils.XmlUnescape(baseTextItem.Text) : baseTextItem.Text;
                    var regex = new Regex(@"\{\{(.+?)\}\}");
                    var matches = regex.Matches(itemText);
                    // For example, "Hello {{Name}}" contains a {{...}} pattern and gives
                    // "InString"; "Hello" with no placeholders gives "Text".
                    return (baseTextItem.Placeholders.Any() || matches.Count > 0) ? "InString" : "Text";
            }
            throw new Exception("Unexpected variable item type in GetItemVariableType.");
        }
    }
}
