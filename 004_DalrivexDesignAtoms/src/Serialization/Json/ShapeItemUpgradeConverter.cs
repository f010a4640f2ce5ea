using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ShapeItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        // version update notes:
        // keep the first part of a pair (source versions) in one notation, all the second parts (target versions) in another - lets simplify control over updates:
        // source versions notation: x.x.x, can contain wildcards, for ex. "5.*"
        // target versions notation: x.x.x, cannot contain wildcards, for ex. "5.4.1"
        // keep the pairs list sorted from the least version to the highest, so:
        // new pairs go at the end the list
        // versions data:
        // next version data goes to the end of the list
        // next version update goes to the end of upgradeAlgorithms list
        // remove target version from the source pair when a new pair with the previous source->target combination is to be added, example:
        // ("5.0.0","5.0.1") update goes to the list
        // ("5.0.1","5.1.0") update goes to the list
        // you get ("5.0.0","5.1.0") pair in this case

        // first pair in the list should have the upgraded version from model as a target, so updates can be chained
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms =
            new List<UpgradeAlgorithm>
            {
                new UpgradeAlgorithm("3.1.*", "3.2.0", UpgradeVersion31),
                new UpgradeAlgorithm(new VersionPattern("3.2.0", "4.*.*"), "5.0.0", UpgradeToVersion5)
            };

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "ShapeItem");
            return itemJObject;
        }

        private static JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            //upgrade RectanglePermissions to ShapePermissions
            var rectanglePermissions = itemJObject.GetValue("rectanglePermissions");

            if (rectanglePermissions != null)
            {
                itemJObject.Remove("rectanglePermissions");
                itemJObject["shapePermissions"] = rectanglePermissions;
            }

            //upgrade BorderColor and FillColor from web color strings to color objects
            if (itemJObject.GetValue("borderColor") is JValue borderColorJValue &&
                borderColorJValue.Type == JTokenType.String)
            {
                var borderColorJObject = JObject.FromObject(ColorUtils.ParseWebColor(borderColorJValue.ToString()), serializer);
                itemJObject["borderColor"] = borderColorJObject;
            }

            if (itemJObject.GetValue("fillColor") is JValue fillColorJValue &&
                fillColorJValue.Type == JTokenType.String)
            {
                var fillColorJObject = JObject.FromObject(ColorUtils.ParseWebColor(fillColorJValue.ToString()), serializer);
                itemJObject["fillColor"] = fillColorJObject;
            }

            return itemJObject;
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Unlike the other converters, this one also matches subclasses of ShapeItem, so
            // derived shapes are upgraded too.
            return typeof(ShapeItem).IsAssignableFrom(objectType);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
}
