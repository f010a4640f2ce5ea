/*
 * Upgrades the JSON of text items saved by older versions, rewriting the raw JObject before it is
 * read. The constructor registers four steps. Each step pairs a source version pattern with a
 * target version and a method. Each target (3.2.0, 5.0.1, 5.5.0) is the start of the next pattern,
 * so an old item can pass through several steps in order. The lifetime scope is kept so the font
 * service, and a color converter when the serializer has none, can be resolved on demand. Writing
 * is not supported; the converter only takes part in reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autofac;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BaseTextItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        private readonly ILifetimeScope _scope;
        private readonly List<UpgradeAlgorithm> _upgradeAlgorithms;

        public BaseTextItemUpgradeConverter(ILifetimeScope scope)
        {
            _scope = scope;
            _upgradeAlgorithms = new List<UpgradeAlgorithm>
            {
                new UpgradeAlgorithm("3.1.*", "3.2.0", UpgradeVersion31),
                new UpgradeAlgorithm(new VersionPattern("3.2.0", "5.0.0"), "5.0.1", UpgradeVersion32),
                new UpgradeAlgorithm(new VersionPattern("5.0.1", "5.4.*"), "5.5.0", UpgradeVersion50),
                new UpgradeAlgorithm(new VersionPattern("5.5.0", "5.*.*"), "6.0.0", UpgradeVersion55),
            };
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms
        {
            get { return _upgradeAlgorithms; }
        }

        /// <summary>
        /// Resolved from the scope on each call instead of being held in a field, so the service is
        /// looked up only by the step that uses it.
        /// </summary>
        protected IFontService GetFontService()
        {
            return _scope.Resolve<IFontService>();
        }

        private JObject UpgradeVersion55(JObject itemJObject, JsonSerializer serializer)
        {
            // When isRichText is missing, permissions are left alone. When it is present, its
            // value moves to textPermissions.allowTextFormatting and the old key is removed.
            var isRichText = itemJObject.GetValue("isRichText")?.ToObject<bool>();
            if (isRichText.HasValue)
            {
                itemJObject.Remove("isRichText");
                itemJObject["textPermissions"]["allowTextFormatting"] = isRichText.Value;
            }

            // Scales stored relative to previewScale have it divided out. For example,
            // verticalScale 1.5 with previewScale 0.5 becomes 3. The previewScale key itself is
            // kept.
            if (itemJObject["previewScale"] != null)
            {
                var previewScale = itemJObject.GetValue("previewScale").ToObject<float>();
                var verticalScale = itemJObject.GetValue("verticalScale").ToObject<float>();
                var horizontalScale = itemJObject.GetValue("horizontalScale").ToObject<float>();
                itemJObject["verticalScale"] = verticalScale / previewScale;
                itemJObject["horizontalScale"] = horizontalScale / previewScale;
            }

            // Both text fields add to this one list, so colors found in text and in originalText
            // end up in a single palette.
            List<Color> colors = new List<Color>();
            string text = itemJObject.GetValue("text")?.ToString();
            // Only well-formed XML markup is processed, and plain text is left as it is.
            // GetTextAndPalette returns the rewritten markup as Item1 and adds the colors it finds
            // to the list. The data-full-color span attribute is then stripped.
            if (TextUtils.IsValidXml(text))
            {
                text = TextUtils.RemoveSpanAttribute(ColorUtils.GetTextAndPalette(text, colors).Item1, "data-full-color");
                itemJObject["text"] = text;
            }

            string originalText = itemJObject.GetValue("originalText")?.ToString();
            if (TextUtils.IsValidXml(originalText))
            {
                originalText = TextUtils.RemoveSpanAttribute(ColorUtils.GetTextAndPalette(originalText, colors).Item1, "data-full-color");
                itemJObject["originalText"] = originalText;
            }

            if (colors.Count > 0)
            {
                // A color converter already registered with the serializer is used first, so
                // palette entries are written like other colors. Otherwise one is resolved from
                // the scope.
                var colorConverter = serializer.Converters.OfType<JsonColorConverter>().FirstOrDefault() ?? _scope.Resolve<JsonColorConverter>();
                itemJObject["colorPalette"] = JArray.FromObject(colors.Select(c => colorConverter.SerializeColorObject(c)));
            }
            else
            {
                // An empty array is still written when no colors were found, so each item that
                // passes this step has a colorPalette.
                itemJObject["colorPalette"] = new JArray();
            }

            if (itemJObject["previewText"] != null)
            {
                itemJObject.Remove("previewText");
            }

            return itemJObject;
        }

        private JObject UpgradeVersion50(JObject itemJObject, JsonSerializer serializer)
        {
            // Missing, non-array and empty values are returned untouched. So are arrays whose
            // first element is already an object, which are treated as already upgraded; only the
            // first element is checked.
            JToken openTypeFeatures = itemJObject["font"]?["openTypeFeatures"];
            if (openTypeFeatures == null || openTypeFeatures.Type != JTokenType.Array)
            {
                return itemJObject;
            }

            if (!openTypeFeatures.Any() || openTypeFeatures[0].Type == JTokenType.Object)
            {
                return itemJObject;
            }

            // Each bare tag is wrapped in an OpenTypeFeature and written back with the active
            // serializer, so its converters and settings apply.
            var features = JArray.FromObject(openTypeFeatures).ToObject<List<OpenTypeFeatureTag>>().Select(x => new OpenTypeFeature(x));
            itemJObject["font"]["openTypeFeatures"] = JArray.FromObject(features, serializer);
            return itemJObject;
        }

        private JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            // The flat legacy font fields are read and removed here, then combined into one font
            // object below.
            string fontName = itemJObject.GetValue("fontName").ToObject<string>();
            itemJObject.Remove("font");
            float fontSize = itemJObject.GetValue("fontSize").ToObject<float>();
            itemJObject.Remove("fontSize");
            string style = itemJObject.GetValue("style").ToObject<string>();
            itemJObject.Remove("style");
            bool bold = itemJObject.GetValue("bold").ToObject<bool>();
            itemJObject.Remove("bold");
            bool italic = itemJObject.GetValue("italic").ToObject<bool>();
            itemJObject.Remove("italic");

            if (fontName != null)
            {
                // The font service maps the legacy name, bold, italic and style to a FontSettings.
                // Its PostScript name and faux flags are carried into the new font object,
                // together with the old size.
                FontSettings fontSettings = GetFontService().FindSuitableFont(fontName, bold, italic, style);
                itemJObject["font"] = new JObject
                {
                    {"postScriptName", fontSettings.PostScriptName},
                    {"size", fontSize},
                    {"fauxBold", fontSettings.FauxBold},
                    {"fauxItalic", fontSettings.FauxItalic}
                };
            }

            var textPermissions = itemJObject.GetValue("textPermissions");
            if (textPermissions != null)
            {
                // The old allowChangeTextStyle flag is copied to allowChangeTextBIU, and the old
                // key stays.
                bool? allowChangeTextStyle = textPermissions.Value<bool?>("allowChangeTextStyle");
                if (allowChangeTextStyle != null)
                {
                    itemJObject["textPermissions"]["allowChangeTextBIU"] = allowChangeTextStyle;
                }
            }

            // Only string colors are parsed as web colors, using the invariant culture so the
            // result does not depend on the machine's locale. Colors already stored as objects are
            // skipped.
            var oldColor = itemJObject.GetValue("color") as JValue;
            if (oldColor != null && oldColor.Type == JTokenType.String)
            {
                itemJObject["color"] = JObject.FromObject(ColorUtils.ParseWebColor(oldColor.ToString(CultureInfo.InvariantCulture)), serializer);
            }

            return itemJObject;
        }

        private JObject UpgradeVersion32(JObject itemJObject, JsonSerializer serializer)
        {
            if (itemJObject.GetValue("shapePermissions") != null)
            {
                itemJObject["shapePermissions"]["allowChangeFillColor"] = false;
            }

            return itemJObject;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Applies to BaseTextItem and every type derived from it.
            return typeof(BaseTextItem).IsAssignableFrom(objectType);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }
}
