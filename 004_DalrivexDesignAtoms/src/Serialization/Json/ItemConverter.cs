/*
 * Deserializes design items through the base converter keyed on "$type", with a set of upgrade
 * converters added to its child converters at construction. After a text item is read, a font
 * substitution service resolved from the lifetime scope validates the substitution font and
 * replaces fonts on the item. When all of the item's fonts are then available, the service raises
 * the item's transform change. Any exception during reading is logged and rethrown unchanged.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using System;
using Dalrivex.DesignAtoms.Services;
using Autofac;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ItemConverter : BaseTypeConverter<BaseItem>
    {
        readonly ILifetimeScope _scope;

        public ItemConverter(ILifetimeScope scope)
            : base("$type", null)
        {
            _scope = scope;

            // Each upgrade converter goes into the base class's child converter list; some receive
            // the scope, which ModelComponentUpgradeConverter hands to scope-aware upgrade
            // functions.
            _childConverters.Add(new ItemUpgradeConverter());
            _childConverters.Add(new ShapeItemUpgradeConverter());
            _childConverters.Add(new BaseTextItemUpgradeConverter(_scope));
            _childConverters.Add(new AutoScaledTextItemUpgradeConverter());
            _childConverters.Add(new BoundedTextItemUpgradeConverter(_scope));
            _childConverters.Add(new CurvedTextItemUpgradeConverter(_scope));
            _childConverters.Add(new PathBoundedTextItemUpgradeConverter());
            _childConverters.Add(new PlainTextItemUpgradeConverter(_scope));
            _childConverters.Add(new PlaceholderItemUpgradeConverter());
            _childConverters.Add(new ImageItemUpgradeConverter());
            _childConverters.Add(new BarcodeItemUpgradeConverter());
            _childConverters.Add(new EllipseItemUpgradeConverter());
            _childConverters.Add(new RectangleItemUpgradeConverter());
        }

        protected IFontSubstitutionService GetFontSubstitutionService()
        {
            // Resolved on each call rather than cached, so every read uses whatever the scope
            // provides at that moment.
            return _scope.Resolve<IFontSubstitutionService>();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var item = base.ReadJson(reader, objectType, existingValue, serializer);

                var textItem = item as BaseTextItem;
                if (textItem != null)
                {
                    var substitutionService = GetFontSubstitutionService();
                    // If validation throws, no fonts are substituted and the exception is logged
                    // and rethrown by the catch below.
                    substitutionService.ValidateSubstitutionFontPostScriptName();

                    substitutionService.SubstituteFonts(textItem);
                    // The transform change is raised only when substitution left every font
                    // available; otherwise the item is returned without it.
                    if (substitutionService.AllFontsAvailable(textItem))
                    {
                        textItem.RaiseTransformChanged();
                    }
                }

                return item;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "Exception in ItemConverter");
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Types the base converter rejects are never handled here, whatever the exclusion list
            // below says.
            if(!base.CanConvert(objectType))
                return false;

            // This complex types requires upgrade first, so leave it for serializtion in Json.Net
            return objectType != typeof(PlaceholderItem) && objectType != typeof(ShapeItem) && objectType != typeof(GroupItem) &&
                   objectType != typeof(ClipartItem) && objectType != typeof(LayoutItem);
        }

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    }
}
