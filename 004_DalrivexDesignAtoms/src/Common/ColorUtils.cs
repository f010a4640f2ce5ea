/*
 * Converts colors between text and the library's color objects. ParseWebColor reads CSS-like
 * strings: rgb/rgba, device-cmyk, percent and relative cmyk, lab and spot. Anything else goes to
 * System.Drawing.ColorTranslator.FromHtml. ParseGmXmlColor reads a stricter integer-only form, and
 * the ConvertTo* methods write colors back to these forms. Each parser tries its regexes in a
 * fixed order and returns on the first match, and the spot branches call the parser again for the
 * ink's alternative color. GetTextAndPalette ties the GM XML parser to span styles, swapping each
 * color for an index into a shared palette.
 */
using System;
using System.Text.RegularExpressions;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Validators;
using System.Collections.Generic;
using System.Globalization;

namespace Dalrivex.DesignAtoms.Common
{
    using Convert = System.Convert;

    public static class ColorUtils
    {
        /// <summary>
        /// Captures R, G and B in groups 1 to 3 and alpha in group 4. Alpha is a decimal with any
        /// integer part, so "2" matches and the caller must clamp it. Components accept up to three
        /// digits, not only 0..255, so "300" matches and Convert.ToByte then throws
        /// OverflowException.
        /// </summary>
        private static Regex htmlRGBA = new Regex(@"^\s*rgba\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,}(\.\d{1,})?)\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        private static Regex htmlRGB = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);

        /// <summary>
        /// Both GM XML RGB patterns start with "rgb(", and only the count of values tells them
        /// apart. The fourth integer is alpha on the 0..255 byte scale, not a fraction.
        /// </summary>
        private static Regex gmXmlRGBA = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        private static Regex gmXmlRGB = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Group 5 is the whole optional ",alpha" part and group 6 is the alpha number itself,
        /// which is why the parser reads group 6.
        /// </summary>
        private static Regex gmXmlCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*(\,\s*(\d{1,3}))?\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// The a and b channels may carry leading minus signs; the optional alpha integer lands in
        /// group 5.
        /// </summary>
        private static Regex gmXmlLab = new Regex(@"^\s*lab\(\s*(\d{1,3})\s*,\s*(-*\d{1,3})\s*,\s*(-*\d{1,3})\s*(,\s*(\d{1,3}))?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Holds only tint and alpha; the ink name, solidity and alternative color arrive as
        /// separate style values.
        /// </summary>
        private static Regex gmXmlSpot = new Regex(@"^\s*spot\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);

        /// <summary>
        /// Groups 1 to 4 are C, M, Y and K as integers, and group 6 is an optional relative alpha
        /// such as "0.5". Group 9 holds any trailing text, such as an RGB preview, and the parser
        /// ignores it.
        /// </summary>
        public static Regex HtmlDeviceCMYK = new Regex(@"^\s*device-cmyk\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*(\,\s*(\d{1,}(\.\d{1,})?))?\s*(\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Uses non-capturing groups, so captures are exactly C, M, Y, K (1 to 4), alpha (5) and
        /// trailing text (6). Every value needs a "%" sign, so a string without one cannot match
        /// and falls through to HtmlRelativeCMYK.
        /// </summary>
        public static Regex HtmlPercentCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*(?:\,\s*(\d{1,}(?:\.\d{1,})?)%)?\s*(?:\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Same group layout as HtmlPercentCMYK but without "%". Whole numbers such as "50" also
        /// match; ConvertRelativeToByte clamps them, so 50 becomes 255.
        /// </summary>
        public static Regex HtmlRelativeCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*(?:\,\s*(\d{1,}(?:\.\d{1,})?))?\s*(?:\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Group 5 is alpha as a percent and group 7 is trailing text, the same layout
        /// ConvertToLabString writes.
        /// </summary>
        public static Regex LabColorRegex = new Regex(@"^\s*lab\(\s*(\d{1,3})\s*,\s*(-*\d{1,3})\s*,\s*(-*\d{1,3})\s*(,\s*(\d{1,3})%)?\s*(\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 is the ink name, which may not contain parentheses. Group 2 is the alternative
        /// color: three or four characters, then one pair of parentheses with nothing nested, such
        /// as "rgb(…)", "rgba(…)", "cmyk(…)" or "lab(…)". Group 4 is solidity with a single-digit
        /// integer part, group 7 is tint as a percent, and group 9 is trailing text.
        /// </summary>
        public static Regex SpotColorRegex = new Regex(@"^\s*spot\(\s*([^()]*)\s*,\s*(.{3,4}\([^()]*\))\s*(,\s*(\d{1}(\.\d{1,})?))?\s*(,\s*(\d{1,3})%)?\s*(,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);

        /// <summary>
        /// Delegates the comparison to the model-layer ColorUtils.
        /// </summary>
        public static bool EqualsOfColor(Color color1, Color color2)
        {
            return Model.Utils.ColorUtils.EqualsOfColor(color1, color2);
        }

        /// <summary>
        /// Writes alpha as a rounded percent, for example 128 → "50%", so that LabColorRegex group
        /// 5 reads it back. The optional preview fills the trailing-text group.
        /// </summary>
        public static string ConvertToLabString(LabColor color, string rgbPreview = null)
        {
            return (rgbPreview != null)
                ? string.Format("lab({0},{1},{2},{3},{4})", color.L, color.A, color.B, ToPercentString(color.Alpha), rgbPreview)
                : string.Format("lab({0},{1},{2},{3})", color.L, color.A, color.B, ToPercentString(color.Alpha));
        }

        /// <summary>
        /// Builds the text that SpotColorRegex parses. The alternative color's prefix must be three
        /// or four characters, "rgb"/"rgba", "cmyk" or "lab", and this is why only these three
        /// color spaces are accepted and any other throws.
        /// </summary>
        public static string ConvertToSpotString(SpotColor color, string rgbPreview, IColorManagement colorManagement)
        {
            var alternativeColor = color.Ink.AlternativeColor;
            string alternativeColorWebColor;
            switch (alternativeColor.ColorSpace)
            {
                case ColorSpace.Rgb:
                    alternativeColorWebColor = ConvertToWebColor(alternativeColor as RgbColor);
                    break;
                case ColorSpace.Cmyk:
                    alternativeColorWebColor = ConvertToPercentCmykWebColor(alternativeColor as CmykColor);
                    break;
                case ColorSpace.Lab:
                    alternativeColorWebColor = ConvertToLabString(alternativeColor as LabColor);
                    break;
                default:
                    throw new ColorSpaceNotSupportedException(string.Format("Color of type {0} is not supporting for spot alternative color", color.GetType()));
            }

            // Solidity is written in the invariant culture so its decimal separator is a point,
            // the only separator the regex accepts. Tint goes out as a percent, matching group 7.
            return "spot(" + color.Ink.Name
                + "," + alternativeColorWebColor
                + "," + color.Ink.Solidity.ToString(CultureInfo.InvariantCulture)
                + "," + ToPercentString(color.Tint)
                + "," + rgbPreview
                + ")";
        }

        /// <summary>
        /// Tries the formats in a fixed order and returns the first match. The percent CMYK check
        /// runs before the relative one, and the FromHtml fallback comes last. Returns null if
        /// nothing is recognised. Out-of-range numeric components throw from Convert.ToByte instead
        /// of returning null.
        /// </summary>
        public static Color ParseWebColor(string color)
        {
            var match = htmlRGBA.Match(color);

            if (match.Success)
            {
                byte r = System.Convert.ToByte(match.Groups[1].Value);
                byte g = System.Convert.ToByte(match.Groups[2].Value);
                byte b = System.Convert.ToByte(match.Groups[3].Value);
                // Example: "0.5" gives 127.5, and Convert.ToByte(double) rounds half to even,
                // giving 128. "2" gives 510, which is clamped to 255.
                double alpha = System.Convert.ToDouble(match.Groups[4].Value, CultureInfo.InvariantCulture.NumberFormat) * Byte.MaxValue;
                alpha = Math.Min(Byte.MaxValue, Math.Max(0, alpha));
                byte a = System.Convert.ToByte(alpha);

                return new RgbColor(r, g, b, a);
            }

            match = htmlRGB.Match(color);

            if (match.Success)
            {
                byte r = System.Convert.ToByte(match.Groups[1].Value);
                byte g = System.Convert.ToByte(match.Groups[2].Value);
                byte b = System.Convert.ToByte(match.Groups[3].Value);

                return new RgbColor(r, g, b);
            }

            match = HtmlDeviceCMYK.Match(color);
            if (match.Success)
            {
                byte c = System.Convert.ToByte(match.Groups[1].Value);
                byte m = System.Convert.ToByte(match.Groups[2].Value);
                byte y = System.Convert.ToByte(match.Groups[3].Value);
                byte k = System.Convert.ToByte(match.Groups[4].Value);
                // With no alpha given, the color is fully opaque.
                byte a = 255;
                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                    // Device-cmyk alpha is a fraction, so "0.5" becomes 128 through
                    // ConvertRelativeToByte.
                    a = ConvertRelativeToByte(match.Groups[6].Value);
                }

                return new CmykColor(c, m, y, k, a);
            }

            GroupCollection permitedGroups;
            // permitedGroups is only set when the percent form matched, and it is read only inside
            // this branch.
            if (IsValidPercentCmyk(color, out permitedGroups))
            {
                // Example: "50%" gives 50 * 255 / 100 = 127.5, which rounds away from zero to 128.
                byte c = ConvertPercentToByte(permitedGroups[1].Value);
                byte m = ConvertPercentToByte(permitedGroups[2].Value);
                byte y = ConvertPercentToByte(permitedGroups[3].Value);
                byte k = ConvertPercentToByte(permitedGroups[4].Value);
                byte a = 255;
                if (!string.IsNullOrEmpty(permitedGroups[5].Value))
                {
                    a = ConvertPercentToByte(permitedGroups[5].Value);
                }

                return new CmykColor(c, m, y, k, a);
            }

            // Example: "0.2" gives 0.2 * 255 = 51.
            if (IsValidRelativeCmyk(color, out permitedGroups))
            {
                byte c = ConvertRelativeToByte(permitedGroups[1].Value);
                byte m = ConvertRelativeToByte(permitedGroups[2].Value);
                byte y = ConvertRelativeToByte(permitedGroups[3].Value);
                byte k = ConvertRelativeToByte(permitedGroups[4].Value);
                byte a = 255;
                if (!string.IsNullOrEmpty(permitedGroups[5].Value))
                {
                    a = ConvertRelativeToByte(permitedGroups[5].Value);
                }

                return new CmykColor(c, m, y, k, a);
            }

            match = LabColorRegex.Match(color);
            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                sbyte a = Convert.ToSByte(match.Groups[2].Value);
                sbyte b = Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;
                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    // Lab alpha is written as a percent, unlike the plain bytes used for L, a and
                    // b.
                    alpha = ConvertPercentToByte(match.Groups[5].Value);
                }

                return new LabColor(l, a, b, alpha);
            }

            match = SpotColorRegex.Match(color);
            if (match.Success)
            {
                // Quotes are stripped so that a name written as "Ink" or 'Ink' is stored bare.
                string name = match.Groups[1].Value.Replace("\"", "").Replace("'", "");
                // Recursive parse of the alternative color. Group 2 cannot contain nested
                // parentheses, so the alternative is never itself a spot color.
                Color alternativeColor = ParseWebColor(match.Groups[2].Value);
                // Solidity defaults to 1 when omitted and is read in the invariant culture.
                var solidity = !string.IsNullOrEmpty(match.Groups[4].Value) ? System.Convert.ToSingle(match.Groups[4].Value, CultureInfo.InvariantCulture) : 1f;
                byte tint = 255;
                // Tint defaults to 255 (full strength) when the percent is omitted.
                if (!string.IsNullOrEmpty(match.Groups[7].Value))
                {
                    tint = ConvertPercentToByte(match.Groups[7].Value);
                }

                return new SpotColor(new Ink(name, alternativeColor) { Solidity = solidity }, tint);
            }

            // Last resort for names and hex strings. Any exception or an empty result is
            // swallowed, so unrecognised text ends in null. The System.Drawing.Color is returned
            // through the library's implicit conversion.
            try
            {
                System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(color);
                if (c != System.Drawing.Color.Empty)
                {
                    return c;
                }
            }
            catch (global::System.Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Always writes alpha, even when opaque (as "100%"). Whole-percent rounding loses
        /// precision: a component of 1 is 0.39%, written "0%" and read back as 0.
        /// </summary>
        public static string ConvertToPercentCmykWebColor(CmykColor color, string rgbPreview = null)
        {
            return (rgbPreview != null)
                ? "cmyk(" + ToPercentString(color.C) + "," + ToPercentString(color.M) + "," + ToPercentString(color.Y) + "," + ToPercentString(color.K) + "," + ToPercentString(color.A) + "," + rgbPreview + ")"
                : "cmyk(" + ToPercentString(color.C) + "," + ToPercentString(color.M) + "," + ToPercentString(color.Y) + "," + ToPercentString(color.K) + "," + ToPercentString(color.A) + ")";
        }

        /// <summary>
        /// C, M, Y and K are written as raw bytes, matching HtmlDeviceCMYK groups 1 to 4, while
        /// alpha is written as a fraction for group 6.
        /// </summary>
        public static string ConvertToDeviceCmykWebColor(CmykColor color, string rgbPreview)
        {
            return string.Format("device-cmyk({0},{1},{2},{3},{4},{5})", color.C, color.M, color.Y, color.K, ToRelativeString(color.A), rgbPreview);
        }

        /// <summary>
        /// Each component is divided by 255 in the invariant culture, for example 51 → "0.2".
        /// </summary>
        public static string ConvertToRelativeCmykWebColor(CmykColor color, string rgbPreview)
        {
            return "cmyk(" + ToRelativeString(color.C) + "," + ToRelativeString(color.M) + "," + ToRelativeString(color.Y) + "," + ToRelativeString(color.K) + "," + ToRelativeString(color.A) + "," + rgbPreview + ")";
        }

        /// <summary>
        /// Uses "rgba" only when not fully opaque. Example: A = 128 gives about "0.5019608", which
        /// ParseWebColor turns back into 128.
        /// </summary>
        public static string ConvertToWebColor(RgbColor color)
        {
            float a = color.A / (float)Byte.MaxValue;
            return color.A != 255
                ? string.Format("rgba({0},{1},{2},{3})", color.R, color.G, color.B, a.ToString(CultureInfo.InvariantCulture.NumberFormat))
                : string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
        }

        /// <summary>
        /// Alpha is dropped; only R, G and B appear as two-digit upper-case hex.
        /// </summary>
        public static string ConvertToHexColor(RgbColor color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Integer-only format with alpha on the 0..255 scale. The four-value RGB pattern is tried
        /// before the three-value one. Unlike ParseWebColor, an unrecognised string, or a spot
        /// string without all three ink arguments, yields a new default RgbColor instead of null.
        /// </summary>
        public static Color ParseGmXmlColor(string color, string inkName = null, string inkSolidity = null, string inkColor = null)
        {
            var match = gmXmlRGBA.Match(color);
            if (match.Success)
            {
                byte r = System.Convert.ToByte(match.Groups[1].Value);
                byte g = System.Convert.ToByte(match.Groups[2].Value);
                byte b = System.Convert.ToByte(match.Groups[3].Value);
                byte a = System.Convert.ToByte(match.Groups[4].Value);

                return new RgbColor(r, g, b, a);
            }

            match = gmXmlRGB.Match(color);
            if (match.Success)
            {
                byte r = System.Convert.ToByte(match.Groups[1].Value);
                byte g = System.Convert.ToByte(match.Groups[2].Value);
                byte b = System.Convert.ToByte(match.Groups[3].Value);

                return new RgbColor(r, g, b);
            }

            match = gmXmlCMYK.Match(color);
            if (match.Success)
            {
                byte c = System.Convert.ToByte(match.Groups[1].Value);
                byte m = System.Convert.ToByte(match.Groups[2].Value);
                byte y = System.Convert.ToByte(match.Groups[3].Value);
                byte k = System.Convert.ToByte(match.Groups[4].Value);
                byte a = 255;
                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                    a = System.Convert.ToByte(match.Groups[6].Value);
                }

                return new CmykColor(c, m, y, k, a);
            }

            match = gmXmlLab.Match(color);
            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                sbyte a = Convert.ToSByte(match.Groups[2].Value);
                sbyte b = Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;
                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    alpha = System.Convert.ToByte(match.Groups[5].Value);
                }
                return new LabColor(l, a, b, alpha);
            }

            match = gmXmlSpot.Match(color);
            if (match.Success && inkName != null && inkColor != null && inkSolidity != null)
            {
                string name = inkName.Replace("\"", "").Replace("'", "");
                // Called without ink arguments, so a spot alternative cannot succeed here and
                // would come back as the default RgbColor.
                Color alternativeColor = ParseGmXmlColor(inkColor);
                // Parsed with the current culture, unlike the invariant-culture parsing in
                // ParseWebColor.
                float solidity = System.Convert.ToSingle(inkSolidity);

                var tint = System.Convert.ToByte(match.Groups[1].Value);
                var alpha = System.Convert.ToByte(match.Groups[2].Value);

                return new SpotColor(new Ink(name, alternativeColor) { Solidity = solidity }, tint, alpha);
            }

            return new RgbColor();
        }

        /// <summary>
        /// Reads style keys built from the prefix ("" or "pen-" from GetTextAndPalette), taking the
        /// first value of each array. Returns null when the color key is absent; a missing ink key
        /// is passed on as null.
        /// </summary>
        public static Color ParseGmXmlColor(Dictionary<string, string[]> styles, string prefix = "")
        {
            string colorKey = prefix + "color";
            if (!styles.ContainsKey(colorKey))
            {
                return null;
            }

            string inkNameKey = prefix + "ink-name";
            string inkSolidityKey = prefix + "ink-solidity";
            string inkColorKey = prefix + "ink-color";

            return ParseGmXmlColor(
                styles[colorKey][0],
                styles.ContainsKey(inkNameKey) ? styles[inkNameKey][0] : null,
                styles.ContainsKey(inkSolidityKey) ? styles[inkSolidityKey][0] : null,
                styles.ContainsKey(inkColorKey) ? styles[inkColorKey][0] : null
            );
        }

        /// <summary>
        /// Returns null for null input. The type checks are independent ifs rather than else-ifs,
        /// so when several match, the last matching check decides the clone. A spot color's
        /// alternative color is cloned recursively, and any other type throws.
        /// </summary>
        public static Color CloneColor(Color color)
        {
            if (color == null)
            {
                return null;
            }

            Color clonedColor = null;

            if (color is RgbColor)
            {
                clonedColor = new RgbColor(color);
            }

            if (color is CmykColor)
            {
                clonedColor = new CmykColor(color);
            }

            if (color is GrayscaleColor)
            {
                clonedColor = new GrayscaleColor(color);
            }

            if (color is LabColor)
            {
                clonedColor = new LabColor(color);
            }

            var colorAsSpot = color as SpotColor;
            if (colorAsSpot != null)
            {
                clonedColor = new SpotColor(new Ink(colorAsSpot.Ink.Name, CloneColor(colorAsSpot.Ink.AlternativeColor)) { Solidity = colorAsSpot.Ink.Solidity }, colorAsSpot.Tint, colorAsSpot.Alpha);
            }

            if (clonedColor == null)
            {
                throw new ColorSpaceNotSupportedException(String.Format("Color of type {0} is not supporting", color.GetType()));
            }

            // The profile is cloned as well, or set to null when the source has none.
            clonedColor.Profile = color.Profile?.Clone() as ColorProfile;

            return clonedColor;
        }

        /// <summary>
        /// Accepts the same five types that CloneColor can copy.
        /// </summary>
        public static bool IsColorSupported(Color color)
        {
            return color is RgbColor || color is CmykColor || color is GrayscaleColor || color is LabColor || color is SpotColor;
        }

        /// <summary>
        /// Produces semicolon-separated key:value pairs using the same key names
        /// ParseGmXmlColor(styles) reads. For spot colors, ink-solidity is written as the constant
        /// 1 rather than the ink's value.
        /// </summary>
        public static string ConvertToGmXmlColorString(Color color)
        {
            var colorAsSpot = color as SpotColor;
            return colorAsSpot != null ? "ink-name:" + colorAsSpot.Ink.Name + ";ink-solidity:1;ink-color:" + ConvertToGmXmlColor(colorAsSpot.Ink.AlternativeColor) + ";color:" + ConvertToGmXmlColor(colorAsSpot) : "color:" + ConvertToGmXmlColor(color);
        }

        /// <summary>
        /// RGB is always written with four values, so it round-trips through gmXmlRGBA. Spot colors
        /// carry only tint and alpha, and any other type returns null.
        /// </summary>
        public static string ConvertToGmXmlColor(Color color)
        {
            var rgbColor = color as RgbColor;
            if (rgbColor != null)
            {
                return String.Format("rgb({0},{1},{2},{3})", rgbColor.R, rgbColor.G, rgbColor.B, rgbColor.A);
            }

            var cmykColor = color as CmykColor;
            if (cmykColor != null)
            {
                return String.Format("cmyk({0},{1},{2},{3},{4})", cmykColor.C, cmykColor.M, cmykColor.Y, cmykColor.K, cmykColor.A);
            }

            var labColor = color as LabColor;
            if (labColor != null)
            {
                return String.Format("lab({0},{1},{2},{3})", labColor.L, labColor.A, labColor.B, labColor.Alpha);
            }

            var spotColor = color as SpotColor;
            if (spotColor != null)
            {
                return String.Format("spot({0},{1})", spotColor.Tint, spotColor.Alpha);
            }

            return null;
        }

        /// <summary>
        /// Only CMYK colors lose their profile; other types are left unchanged.
        /// </summary>
        public static void RemoveColorProfile(Color color)
        {
            var cmykColor = color as CmykColor;
            if (cmykColor != null)
            {
                cmykColor.Profile = null;
            }
        }

        /// <summary>
        /// Example: 255 → "1", 51 → "0.2".
        /// </summary>
        private static string ToRelativeString(byte colorComponent)
        {
            return (colorComponent / 255f).ToString(CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// The backslash escapes "%" so it is printed literally and does not trigger percent
        /// scaling. Example: 64 / 255 * 100 = 25.098, which rounds to "25%".
        /// </summary>
        private static string ToPercentString(byte colorComponent)
        {
            return Math.Round(colorComponent / 255f * 100).ToString("0\\%", CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Convert percent value 0..100 into byte value 0..255
        /// </summary>
        private static byte ConvertPercentToByte(string percentValue)
        {
            // Input outside 0..100 is clamped first, so "150" gives 255. Halves round away from
            // zero, so "50" gives 128.
            var valueAsDouble = System.Convert.ToDouble(percentValue, CultureInfo.InvariantCulture.NumberFormat);
            valueAsDouble = Math.Min(100, Math.Max(0, valueAsDouble));
            return System.Convert.ToByte((Math.Round(valueAsDouble * Byte.MaxValue / 100, MidpointRounding.AwayFromZero)));
        }

        /// <summary>
        /// Checks values ranges for every CMYK color components
        /// </summary>
        private static bool IsValidRelativeCmyk(string color, out GroupCollection groups)
        {
            // Validation runs only after a successful match, so text in another format returns
            // false with no validation.
            var match = HtmlRelativeCMYK.Match(color);
            if (!match.Success)
            {
                groups = null;
                return false;
            }

            groups = match.Groups;

            // Passes 1 here and 100 in IsValidPercentCmyk, the same scales that
            // ConvertRelativeToByte and ConvertPercentToByte map onto 255.
            var validator = new CmykComponentValidator(color, groups, 1);
            validator.Validate();

            return true;
        }

        /// <summary>
        /// Checks values ranges for every CMYK color components
        /// </summary>
        private static bool IsValidPercentCmyk(string color, out GroupCollection groups)
        {
            var match = HtmlPercentCMYK.Match(color);
            if (!match.Success)
            {
                groups = null;
                return false;
            }

            groups = match.Groups;

            var validator = new CmykComponentValidator(color, groups, 100);
            validator.Validate();

            return true;
        }

        private static byte ConvertRelativeToByte(string relativeValue)
        {
            // Example: 0.5 → 127.5 → 128, and 1.5 → 382.5, which is clamped to 255.
            double valueAsDouble = System.Convert.ToDouble(relativeValue, CultureInfo.InvariantCulture.NumberFormat) * Byte.MaxValue;
            valueAsDouble = Math.Min(255, Math.Max(0, valueAsDouble));
            return System.Convert.ToByte((Math.Round(valueAsDouble, MidpointRounding.AwayFromZero)));
        }

        /// <summary>
        /// TextUtils.ProcessSpanStyles hands each span's style dictionary to the delegate below,
        /// which changes the dictionary in place. If the caller supplies a palette, that same list
        /// is passed to AddColorToPalette and returned, so every span shares one palette.
        /// </summary>
        public static Tuple<string, List<Color>> GetTextAndPalette(string text, List<Color> palette = null)
        {
            if (palette == null)
            {
                palette = new List<Color>();
            }

            Func<Dictionary<string, string[]>, bool> replaceColorInStyles = delegate (Dictionary<string, string[]> styles)
            {
                Func<string, bool> localReplaceColor = delegate(string prefix)
                {
                    string colorStringKey = prefix + "color";                    
                    if (styles.ContainsKey(colorStringKey))
                    {
                        var color = ParseGmXmlColor(styles, prefix);
                        // The style's color text is replaced by the index returned for the palette
                        // entry.
                        int colorIndex = RichTextBuilder.AddColorToPalette(palette, color);
                        styles[colorStringKey] = new[] { colorIndex.ToString() };

                        if (color is SpotColor)
                        {
                            // For spot colors the ink keys are removed from the style, so the span
                            // keeps only the color index.
                            styles.Remove(prefix + "ink-name");
                            styles.Remove(prefix + "ink-solidity");
                            styles.Remove(prefix + "ink-color");
                        }

                        return true;
                    }

                    return false;
                };

                // Both calls run before the results are combined, so the pen color is handled even
                // when the font color was replaced.
                var fontColorReplaced = localReplaceColor("");
                var penColorReplaced = localReplaceColor("pen-");

                return fontColorReplaced || penColorReplaced;
            };

            text = TextUtils.ProcessSpanStyles(text, replaceColorInStyles);


            return new Tuple<string, List<Color>>(text, palette);
        }
    }
}
