/*
 * Upgrades a curved text item's stored JSON, and is used for reading only. The 3.1 step moves the
 * path field from sourcePath to sourceTextPath, and the 3.2 step moves it on to textPath, so a 3.1
 * document reaches textPath only after both have run. The 3.2 step also fills originalFontSize
 * from the font size. The 5.0.0 step is skippable through a shared name. It turns rotated text
 * paths back and shifts the translation, then applies the print-area transform.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class CurvedTextItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        private const string _v5skipAlgorithmName = "__CurvedTextItemUpgradeConverter.Skip";

        static private JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer, ILifetimeScope scope)
        {
            Model.Math.Transform oldTransform = (itemJObject["transform"] as JObject).ToObject<Transform>();
            
            // A missing or null actualAngle counts as 0.
            var actualAngle = (float?)itemJObject["actualAngle"] ?? 0.0f;

            // Rotation is rewritten only when both the transform angle and actualAngle are
            // nonzero; the transform angle is compared with a float tolerance. In every other case
            // only the print-area transform runs.
            if (!oldTransform.Angle.EqualsOfFloatNumbers(0) && actualAngle != 0)
            {
                PointF oldRotationCenter = Version45UpgradeHelper.UpgradeRotation<Model.Items.CurvedTextItem>(itemJObject, serializer, scope, _v5skipAlgorithmName);

                Model.Math.Path path = Path.FromSvgString((string)itemJObject["textPath"]);

                // Turns the path back by the old transform angle about its own first point before
                // it is stored as SVG again.
                path.RotateAt(-oldTransform.Angle, path.GetFirstPoint());
                itemJObject["textPath"] = path.ToSvgString();

                float oldTranslateX = (float)itemJObject["transform"]["translateX"];
                float oldTranslateY = (float)itemJObject["transform"]["translateY"];
                // The old rotation center is added to the translation. For example, translateX 10
                // with a center X of 40 becomes 50.
                itemJObject["transform"]["translateX"] = oldTranslateX + oldRotationCenter.X;
                itemJObject["transform"]["translateY"] = oldTranslateY + oldRotationCenter.Y;
            }

            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, nameof(Model.Items.CurvedTextItem));
            return itemJObject;
        }

        static private JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            JToken textPathItem = itemJObject.GetValue("sourcePath");

            if (textPathItem != null)
            {
                itemJObject.Remove("sourcePath");
                itemJObject["sourceTextPath"] = textPathItem;
            }

            return itemJObject;
        }

        static private JObject UpgradeVersion32(JObject itemJObject, JsonSerializer serializer)
        {
            JToken originalFontSizeItem = itemJObject["originalFontSize"];
            if (originalFontSizeItem == null)
            {
                // originalFontSize is filled from font.size only when it is absent; an existing
                // value is kept.
                var originalFontSize = JObject.FromObject(itemJObject.GetValue("font")).GetValue("size");
                itemJObject["originalFontSize"] = originalFontSize;
            }

            var oldSourceTextPathItem = itemJObject.GetValue("sourceTextPath");

            if (oldSourceTextPathItem != null)
            {
                itemJObject.Remove("sourceTextPath");
                itemJObject["textPath"] = oldSourceTextPathItem;
            }

            return itemJObject;
        }

        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
        {
            new UpgradeAlgorithm("3.1.*", "3.2.0", UpgradeVersion31),
            new UpgradeAlgorithm("3.2.*", "4.0.0", UpgradeVersion32),
            new SkippableUpgradeAlgorithm(new VersionPattern("4.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5, _v5skipAlgorithmName)
        };

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        public CurvedTextItemUpgradeConverter(ILifetimeScope scope) : base(scope)
        {

        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Model.Items.CurvedTextItem);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
}
