/*
 * Reads image item JSON written by older model versions and rewrites it, one step at a time, into
 * the current shape before it is bound to ImageItem or a subclass. The table gives the base
 * converter each step's version range, target version and rewrite function. Each target equals the
 * lower bound of the next range, so the steps line up end to end from 3.1.x up to 6.1.2. Each
 * rewrite function edits the JObject in place and returns it. Writing is switched off, so output
 * goes through normal serialization.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ImageItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        /// <summary>
        /// Ordered chain: each entry upgrades JSON whose version lies in the pattern range and
        /// stamps the target version.
        /// </summary>
        private static readonly List<ModelComponentUpgradeConverter.UpgradeAlgorithm>
            _upgradeAlgorithms = new List<ModelComponentUpgradeConverter.UpgradeAlgorithm>()
            {
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "4.2.11"),
                    "4.2.12",
                    UpgradeVersion31
                ),
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("4.2.12", "4.3.1"),
                    "4.3.2",
                    UpgradeVersion42
                ),
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("4.3.2", "4.3.6"),
                    "4.3.7",
                    UpgradeVersion43
                ),
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("4.3.7", "4.*.*"),
                    "5.0.0",
                    UpgradeToVersion5
                ),
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("5.0.0", "5.18.*"),
                    "5.19.0",
                    UpgradeToVersion51
                ),
                new ModelComponentUpgradeConverter.UpgradeAlgorithm(
                    new ModelComponentUpgradeConverter.VersionPattern("5.19.0", "6.1.1"),
                    "6.1.2",
                    UpgradeToVersion612
                ),
            };

        private static JObject UpgradeToVersion612(JObject itemJObject, JsonSerializer serializer)
        {
            if (itemJObject["overlayEffect"] == null)
                return itemJObject;

            var overlayEffectProperty = itemJObject.GetValue("overlayEffect");

            // Only an object whose blendMode is not null is changed. A number whose BlendMode
            // member name is X becomes "BlendX", and a number with no BlendMode member becomes
            // null.
            if (overlayEffectProperty.Type == JTokenType.Object 
                && overlayEffectProperty["blendMode"] != null 
                && overlayEffectProperty["blendMode"].Type != JTokenType.Null)
            {
                overlayEffectProperty["blendMode"] = Enum.GetName(typeof(BlendMode), overlayEffectProperty["blendMode"].ToObject<int>()) is string name ? "Blend" + name : null;
            }
            
            return itemJObject;
        }

        private static JObject UpgradeToVersion51(JObject itemJObject, JsonSerializer serializer)
        {
            var overlayColorProperty = itemJObject["overlayColor"];
            // HasValues is true only for a container with children, so a scalar or empty
            // overlayColor creates no overlayEffect.
            if (overlayColorProperty != null && overlayColorProperty.HasValues)
            {
                // The effect starts from a default OverlayEffect and then takes blendMode, color
                // and opacity from the flat overlay properties. Those old properties are left in
                // the JSON.
                itemJObject["overlayEffect"] = JObject.FromObject(new OverlayEffect(null));
                itemJObject["overlayEffect"]["blendMode"] = itemJObject["overlayBlendMode"];
                itemJObject["overlayEffect"]["color"] = itemJObject["overlayColor"];
                itemJObject["overlayEffect"]["opacity"] = itemJObject["overlayOpacity"];
            }

            return itemJObject;
        }
        
        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            // Rectangle keys are normalized first; the staged print-area offset is then added only
            // when $type is exactly "ImageItem".
            Version45UpgradeHelper.UpgradeSourceRectangle(itemJObject);
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "ImageItem");

            return itemJObject;
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        private static JObject UpgradeVersion42(JObject itemJObject, JsonSerializer serializer)
        {
            // Adds a default ImagePermissions block when none exists, then sets
            // allowKeepOverlayColor to false only if it is absent, so existing values are kept.
            if (itemJObject["imagePermissions"] == null)
            {
                itemJObject["imagePermissions"] = JObject.FromObject(new ImagePermissions());
            }

            if (itemJObject["imagePermissions"]["allowKeepOverlayColor"] == null)
            {
                itemJObject["imagePermissions"]["allowKeepOverlayColor"] = JToken.FromObject(false);
            }

            return itemJObject;
        }

        private static JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            // Copies the old key's value under the new name; allowedPublicSubfolder itself stays
            // in the JSON.
            itemJObject["allowedSubfolder"] = itemJObject["allowedPublicSubfolder"];

            return itemJObject;
        }

        private static JObject UpgradeVersion43(JObject itemJObject, JsonSerializer serializer)
        {
            // An image source that is an object is marked to ignore EXIF rotation; a missing or
            // non-object source is left alone.
            if (itemJObject["source"] != null && itemJObject["source"].Type == JTokenType.Object)
            {
                itemJObject["source"]["ignoreExifRotate"] = JToken.FromObject(true);
            }

            return itemJObject;
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Subclasses also match, so the upgrade runs for every type derived from ImageItem.
            return objectType == typeof(ImageItem) || objectType.IsSubclassOf(typeof(ImageItem));
        }

        public override bool CanRead => true;

        /// <summary>
        /// Because CanWrite is false, Json.NET never calls the throwing WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}
