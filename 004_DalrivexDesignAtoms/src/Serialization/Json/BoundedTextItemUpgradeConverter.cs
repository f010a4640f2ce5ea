/*
 * Upgrades a bounded text item's stored JSON, and is used for reading only. It runs three steps:
 * renaming the rectangle field, a 5.0.0 step that reshapes the rectangle, rotation and print area,
 * and a 5.7.0 step that turns the wrapping rectangles into one SVG wrapping path. The 5.0.0 step
 * is a SkippableUpgradeAlgorithm. It needs the lifetime scope, which the constructor passes to the
 * base class.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BoundedTextItemUpgradeConverter: ModelComponentUpgradeConverter
    {
        /// <summary>
        /// This one name is passed both to the skippable 5.0.0 algorithm and to UpgradeRotation.
        /// </summary>
        private const string _v5skipAlgorithmName = "__BoundedTextItemUpgradeConverter.Skip";

        static private JObject UpgradeToVersion57(JObject itemJObject, JsonSerializer serializer)
        {
            var wrappingbRectanglesItem = itemJObject.GetValue("wrappingRectangles");
            if (wrappingbRectanglesItem != null)
            {
                itemJObject.Remove("wrappingRectangles");
                // The rectangles become one path, stored as its SVG string; an item without
                // wrappingRectangles is left unchanged.
                var rects = wrappingbRectanglesItem.ToObject<List<Model.Math.RotatedRectangleF>>();
                itemJObject["wrappingPath"] = BoundedTextItemHandler.WrappingPathConverter.RectanglesToWrappingPath(rects)?.ToSvgString();
            }

            return itemJObject;
        }

        /// <summary>
        /// The steps run in this order on the same JObject: rectangle, rotation, removal of
        /// sourcePath, then print area.
        /// </summary>
        static private JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer, ILifetimeScope scope)
        {
            Version45UpgradeHelper.UpgradeRectangle(itemJObject, "textRectangle");
            Version45UpgradeHelper.UpgradeRotation<Model.Items.BoundedTextItem>(itemJObject, serializer, scope, _v5skipAlgorithmName);
            itemJObject.Remove("sourcePath");
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, nameof(Model.Items.BoundedTextItem));
            return itemJObject;
        }

        static private JObject UpgradeVersion311(JObject itemJObject, JsonSerializer serializer)
        {
            // Renames sourceRectangle to textRectangle; an item that already lacks it passes
            // through unchanged.
            JToken sourceRectangleItem = itemJObject.GetValue("sourceRectangle");
            if (sourceRectangleItem != null)
            {
                itemJObject.Remove("sourceRectangle");
                itemJObject["textRectangle"] = sourceRectangleItem;
            }
            return itemJObject;
        }

        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
        {
            new UpgradeAlgorithm(new VersionPattern("3.1.1", "3.2.*"), "4.0.0", UpgradeVersion311),
            new SkippableUpgradeAlgorithm(new VersionPattern("4.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5, _v5skipAlgorithmName),
            new UpgradeAlgorithm(new VersionPattern("5.0.0", "5.6.*"), "5.7.0", UpgradeToVersion57)
        };

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        public BoundedTextItemUpgradeConverter(ILifetimeScope scope) : base(scope)
        {

        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Model.Items.BoundedTextItem);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
}
