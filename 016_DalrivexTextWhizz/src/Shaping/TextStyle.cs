using System;
using System.Globalization;

namespace Dalrivex.TextWhizz.Shaping
{
    /// <summary>The character and paragraph settings a run of text is laid out and drawn with.</summary>
    internal sealed class TextStyle
    {
        public string FontName = "Arial";
        public float FontSize = 12f;
        public int Color;
        public int PenColor = -1;
        public float PenWidth;
        public bool AllCaps;
        public float Leading;
        public float BaselineShift;
        public float HorizontalScale = 1f;
        public float VerticalScale = 1f;
        public string Alignment = "left";
        public float FirstLineIndent;
        public float LeftIndent;
        public float RightIndent;
        public float SpaceBefore;
        public float SpaceAfter;
        private string _fontFamily;
        private string _fontStyle;

        public TextStyle Clone()
        {
            return (TextStyle)MemberwiseClone();
        }

        /// <summary>Applies the settings of a style attribute ("name:value;name:value"). Lengths are in points.</summary>
        public void Apply(string css)
        {
            if (string.IsNullOrEmpty(css))
                return;
            foreach (string declaration in css.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = declaration.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = declaration.Substring(0, colon).Trim().ToLowerInvariant();
                string value = declaration.Substring(colon + 1).Trim();
                switch (name)
                {
                    case "font-name": FontName = value; break;
                    case "font-family":
                        _fontFamily = value;
                        FontName = PostscriptName(_fontFamily, _fontStyle);
                        break;
                    case "font-style":
                        _fontStyle = value;
                        if (_fontFamily != null)
                            FontName = PostscriptName(_fontFamily, _fontStyle);
                        break;
                    case "font-size": FontSize = Length(value); break;
                    case "color": Color = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "pen-color": PenColor = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "pen-width": PenWidth = Length(value); break;
                    case "all-caps": AllCaps = Flag(value); break;
                    case "leading": Leading = Length(value); break;
                    case "baseline-shift": BaselineShift = Length(value); break;
                    case "horz-scale": HorizontalScale = Length(value); break;
                    case "vert-scale": VerticalScale = Length(value); break;
                    case "alignment": Alignment = value.ToLowerInvariant(); break;
                    case "first-line-indent": FirstLineIndent = Length(value); break;
                    case "left-indent": LeftIndent = Length(value); break;
                    case "right-indent": RightIndent = Length(value); break;
                    case "space-before": SpaceBefore = Length(value); break;
                    case "space-after": SpaceAfter = Length(value); break;
                    case "bold":
                    case "italic":
                    case "underline":
                    case "sub":
                    case "sup":
                        if (Flag(value))
                            throw new NotSupportedException("The text style '" + name + "' is not supported by the imaging library's text drawing.");
                        break;
                    case "tracking":
                        if (Length(value) != 0)
                            throw new NotSupportedException("The text style 'tracking' is not supported by the imaging library's text drawing.");
                        break;
                    case "ot":
                        throw new NotSupportedException("OpenType feature styles ('ot') are not supported by the imaging library's text drawing.");
                    default:
                        throw new NotSupportedException("The text style '" + name + "' is not supported.");
                }
            }
        }

        /// <summary>Gets the PostScript name of a family and style the way the imaging library's registry makes it.</summary>
        private static string PostscriptName(string family, string style)
        {
            return family.Replace(" ", string.Empty) + (string.IsNullOrEmpty(style) || style == "Regular" ? string.Empty : "-" + style.Replace(" ", string.Empty));
        }

        private static float Length(string value)
        {
            if (value.EndsWith("pt", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(0, value.Length - 2);
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool Flag(string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
