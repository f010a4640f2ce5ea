/*
 * Upgrades serialized PathBoundedTextItem JSON through three version steps before deserialization,
 * and only reads. From 3.1.x–3.2.x to 4.0.0, sourceBoundingPaths is renamed to boundingPaths. From
 * 4.x to 5.0.0, sourcePath is dropped and a print area transform is applied. From 5.0.0–5.6.x to
 * 5.7.0, wrappingRectangles become an SVG wrappingPath, and an item with no version starts at
 * 3.1.1 and passes through all three.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
        public class PathBoundedTextItemUpgradeConverter : ModelComponentUpgradeConverter
        {
            /// <summary>
            /// The ranges are disjoint, and each target version falls in the next range (4.0.0,
            /// then 5.0.0), so all steps run in order within one ReadJson; 5.7.0 matches none.
            /// </summary>
            private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms =
                new List<UpgradeAlgorithm>
                {
                    new UpgradeAlgorithm(new VersionPattern("3.1.*", "3.2.*"), "4.0.0", UpgradeVersion32),
                    new UpgradeAlgorithm(new VersionPattern("4.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5),
                    new UpgradeAlgorithm(new VersionPattern("5.0.0", "5.6.*"), "5.7.0", UpgradeToVersion57)
                };

            private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
            {
                itemJObject.Remove("sourcePath");

                Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "PathBoundedTextItem");

                return itemJObject;
            }


            protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;
            

            private static JObject UpgradeVersion32(JObject itemJObject, JsonSerializer serializer)
            {
                var sourceBoundingPaths = itemJObject.GetValue("sourceBoundingPaths");
                // Without source paths, the object is left unchanged apart from the version stamp.
                if (sourceBoundingPaths != null)
                {
                    itemJObject.Remove("sourceBoundingPaths");
                    itemJObject["boundingPaths"] = sourceBoundingPaths;
                }
                return itemJObject;
            }

            private static JObject UpgradeToVersion57(JObject itemJObject, JsonSerializer serializer)
            {
                var wrappingRectangles = itemJObject.GetValue("wrappingRectangles");
                if (wrappingRectangles != null)
                {
                    itemJObject.Remove("wrappingRectangles");

                    var rectangles = wrappingRectangles.ToObject<List<RotatedRectangleF>>();
                    // The rectangles are converted into a single wrapping path; when that path is
                    // null, wrappingPath is set to null.
                    var path = TextUtils.RectanglesToWrappingPath(rectangles);

                    itemJObject["wrappingPath"] = path?.ToSvgString();
                }
                return itemJObject;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new System.NotSupportedException();
            }

            public override bool CanConvert(System.Type objectType)
            {
			    // Exact type match only, so subclasses are not upgraded by this converter.
			    return objectType == typeof(PathBoundedTextItem);
            }

            public override bool CanRead
            {
                get { return true; }
            }

            /// <summary>
            /// With CanWrite false, Json.NET does not call WriteJson during serialization.
            /// </summary>
            public override bool CanWrite
            {
				get { return false; }
            }
        }
}
