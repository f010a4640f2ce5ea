using System.Collections.Generic;
using System.Globalization;
using Dalrivex.Svg;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
    /// <summary>
    /// Text object saved as a clip group whose text, font, style, color and alignment are extra
    /// SVG attributes.
    /// </summary>
    public class SvgVoText : SvgVoClip
    {
        internal const string VoNamespace = "http://www.vectorobjects.example/graphicsmill/vectorobjects";

        public SvgVoText()
        {
            TextColor = System.Drawing.Color.Black;
            FontSize = 20;
        }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (SvgAttribute attr in base.GetAttributes())
                yield return attr;
            yield return new SvgAttribute("text", null, VoNamespace, () => Text, v => Text = v);
            yield return new SvgAttribute("fontname", null, VoNamespace, () => FontName, v => FontName = v);
            yield return new SvgAttribute("fontsize", null, VoNamespace,
                () => FontSize.ToString(CultureInfo.InvariantCulture),
                v => FontSize = SvgAttribute.ParseFloatAttribute(v, 20));
            yield return new SvgAttribute("bold", "false", VoNamespace, () => Bold.ToString().ToLowerInvariant(), v => Bold = SvgAttribute.ParseBooleanAttribute(v, false));
            yield return new SvgAttribute("italic", "false", VoNamespace, () => Italic.ToString().ToLowerInvariant(), v => Italic = SvgAttribute.ParseBooleanAttribute(v, false));
            yield return new SvgAttribute("underline", "false", VoNamespace, () => Underline.ToString().ToLowerInvariant(), v => Underline = SvgAttribute.ParseBooleanAttribute(v, false));
            yield return new SvgAttribute("textcolor", null, VoNamespace, () => Common.ConvertToWebColor(TextColor), v => TextColor = Common.ParseWebColor(v));
            yield return new SvgAttribute("alignment", TextAlignment.Left.ToString(), VoNamespace,
                () => Alignment.ToString(),
                v => Alignment = SvgAttribute.ParseEnumAttribute<TextAlignment>(v, TextAlignment.Left));
        }

        public string Text { get; set; }

        public string FontName { get; set; }

        public float FontSize { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public System.Drawing.Color TextColor { get; set; }

        public TextAlignment Alignment { get; set; }
    }
}
