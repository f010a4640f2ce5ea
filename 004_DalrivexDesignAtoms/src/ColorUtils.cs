/*
 * Converts colours between text and colour objects, in three text dialects. The first dialect is
 * CSS-like web strings: rgb, rgba, device-cmyk, percent or fractional cmyk, lab, spot and named
 * colours. The second is a compact XML style form that uses only byte values. The third is the
 * model's Color types, alongside the GraphicsMill colour types. Each parser tries its regular
 * expressions in a fixed order and returns on the first match, and spot strings are parsed
 * recursively for the ink's alternative colour. Percent and fractional components go through
 * shared byte-conversion helpers, and CMYK strings are checked by a validator before conversion.
 * GetTextAndPalette uses the XML parser to replace colours in rich-text span styles with indexes
 * into a shared palette.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Validators;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CmykColor = Dalrivex.GraphicsMill.CmykColor;
using RgbColor = Dalrivex.DesignAtoms.Model.Color.RgbColor;

namespace Dalrivex.DesignAtoms
{
    /// <summary>
    /// Stateless apart from the compiled regular expressions below, which are static and shared by
    /// every parse call.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// The description of the profile a colour names; a spot colour names the profile of its
        /// ink's alternative colour.
        /// </summary>
        public static string GetColorProfileDescription(Color color)
        {
            // A spot colour has no profile of its own, so the ink's alternative colour is asked; a
            // missing ink or alternative colour gives null instead of throwing.
            if (color is SpotColor spotColor)
                return spotColor.Ink?.AlternativeColor?.Profile;

            // A null colour also yields null here through the null-conditional access.
            return color?.Profile;
        }

        /// <summary>
        /// Alpha is written as a rounded percentage, e.g. Alpha 255 gives "lab(L,A,B,100%)", which
        /// is the form LabColorRegex reads back in group 5; the optional preview becomes a fifth
        /// argument that the same regex accepts in its trailing group.
        /// </summary>
        public static string ConvertToLabString(GraphicsMill.LabColor color, string rgbPreview = null)
        {
            if (rgbPreview == null)
            {
                return string.Format("lab({0},{1},{2},{3})", color.L, color.A, color.B, ToPercentString(color.Alpha));
            }
            return string.Format("lab({0},{1},{2},{3},{4})", color.L, color.A, color.B, ToPercentString(color.Alpha), rgbPreview);
        }

        /// <summary>
        /// Builds "spot(name,alternative,solidity,tint%,preview)", the layout SpotColorRegex
        /// expects: the alternative colour is rendered as an rgb/rgba, percent cmyk or lab function
        /// with no nested parentheses, which that regex requires for its group 2.
        /// </summary>
        public static string ConvertToSpotString(GraphicsMill.SpotColor color, string rgbPreview)
        {
			var alternativeColor = color.Ink.AlternativeColor;
            string alternativeColorStr;

			// The `as` casts below rely on ColorSpace agreeing with the runtime type; a mismatch
			// would pass null to the formatter.
			switch (alternativeColor.ColorSpace)
            {
                case GraphicsMill.ColorSpace.Rgb:
                    // The GraphicsMill overload is chosen because the cast target is
                    // GraphicsMill.RgbColor.
                    alternativeColorStr = ConvertToWebColor(alternativeColor as GraphicsMill.RgbColor);
                    break;

                case GraphicsMill.ColorSpace.Cmyk:
                    // Called without a preview, so the result has no inner parentheses and still
                    // fits SpotColorRegex group 2.
                    alternativeColorStr = ConvertToPercentCmykWebColor(alternativeColor as CmykColor);
                    break;

                case GraphicsMill.ColorSpace.Lab:
                    alternativeColorStr = ConvertToLabString(alternativeColor as GraphicsMill.LabColor);
                    break;

                case GraphicsMill.ColorSpace.Grayscale:
                case GraphicsMill.ColorSpace.Bitmap:
                case GraphicsMill.ColorSpace.Indexed:
                default:
                    // Grayscale, bitmap, indexed and any unlisted colour space cannot be written
                    // as a spot alternative, so the whole conversion fails rather than producing a
                    // partial string.
                    throw new ColorSpaceNotSupportedException(string.Format("Color of type {0} is not supporting for spot alternative color", (color as object).GetType()));
            }

            // Solidity uses the invariant culture so the decimal separator is always '.', as
            // SpotColorRegex group 4 expects; the tint becomes a percentage, e.g. Tint 128 gives
            // 128/255*100 = 50.2, rounded to "50%".
            return "spot(" + color.Ink.Name + "," + alternativeColorStr + "," + color.Ink.Solidity.ToString(CultureInfo.InvariantCulture) + "," +ToPercentString(color.Tint) + "," + rgbPreview + ")";
        }

        /// <summary>
        /// Tries rgba, then rgb, then HTML names, and returns null when none matches; a null string
        /// throws from Regex.Match before any check.
        /// </summary>
        public static RgbColor ParseWebRgbColor(string rgbColor)
        {
            Match match = htmlRGBA.Match(rgbColor);
            if (match.Success)
            {
                // The regex admits up to three digits, so a component such as "300" matches but
                // Convert.ToByte throws OverflowException.
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                // The alpha is a 0–1 fraction scaled to 0–255, e.g. "0.5" gives 127.5; the pattern
                // requires a leading digit, so ".5" does not match at all.
                double alpha = System.Convert.ToDouble(match.Groups[4].Value, CultureInfo.InvariantCulture.NumberFormat) * 255;
                // Clamping keeps values such as "2" (510) within a byte instead of overflowing.
                alpha = Math.Min(255, Math.Max(0, alpha));
                // Convert.ToByte rounds half to even, so 127.5 becomes 128.
                byte alphaByte = System.Convert.ToByte(alpha);

                return new RgbColor(red, green, blue, alphaByte);

            }

            match = htmlRGB.Match(rgbColor);

            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                return new RgbColor(red, green, blue, 255);
            }

            // TryParseNamedColor already yields an RgbColor, so the cast only narrows the declared
            // type.
            if (TryParseNamedColor(rgbColor, out var namedColor))
                return namedColor as RgbColor;
            
            return null;
        }

        #region "Conversion from html to GraphicsMill color"
        /// <summary>
        /// Order of attempts: rgba, rgb and named colours (all through ParseWebRgbColor), then
        /// device-cmyk, percent cmyk, fractional cmyk, lab and spot; null is returned when nothing
        /// matches.
        /// </summary>
        public static Color ParseWebColor(string color)
        {
            var graphicsMillRgbColor = ParseWebRgbColor(color);
            if (graphicsMillRgbColor != null)
                return graphicsMillRgbColor;

            Match match = htmlRGBA.Match(color);

            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                double alpha = System.Convert.ToDouble(match.Groups[4].Value, CultureInfo.InvariantCulture.NumberFormat) * 255;
                alpha = Math.Min(255, Math.Max(0, alpha));
                byte alphaByte = System.Convert.ToByte(alpha);

                return new RgbColor(red, green, blue, alphaByte);
                
            }

            match = htmlRGB.Match(color);

            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                return new RgbColor(red, green, blue, 255);
            }


            // In device-cmyk the four components are plain bytes 0–255, but the optional alpha in
            // group 6 is a 0–1 fraction, matching ConvertToDeviceCmykWebColor's output.
            match = HtmlDeviceCMYK.Match(color);

            if (match.Success)
            {
                byte cyan = System.Convert.ToByte(match.Groups[1].Value);
                byte magenta = System.Convert.ToByte(match.Groups[2].Value);
                byte yellow = System.Convert.ToByte(match.Groups[3].Value);
                byte black = System.Convert.ToByte(match.Groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                   // E.g. "0.5" scales to 127.5 and rounds away from zero to 128.
                   alpha = ConvertRelativeToByte(match.Groups[6].Value);
                }

                return new Model.Color.CmykColor(cyan, magenta, yellow, black, alpha);
            }


            // Percent form: groups 1–4 are the components, group 5 the optional alpha and group 6
            // any preview text, which is ignored here.
            if (IsValidPercentCmyk(color,out GroupCollection groups))
            {
                // E.g. "50%" gives 50*255/100 = 127.5, rounded away from zero to 128; values above
                // 100 are clamped to 255.
                byte cyan = ConvertPercentToByte(groups[1].Value);
                byte magenta = ConvertPercentToByte(groups[2].Value);
                byte yellow = ConvertPercentToByte(groups[3].Value);
                byte black = ConvertPercentToByte(groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(groups[5].Value))
                {
                    alpha = ConvertPercentToByte(groups[5].Value);
                }

                return new Model.Color.CmykColor(cyan, magenta, yellow, black, alpha);
            }

            // Fractional form without '%' signs; its group layout matches the percent form, with
            // values from 0 to 1.
            if(IsValidRelativeCmyk(color, out groups))
            {
                byte cyan = ConvertRelativeToByte(groups[1].Value);
                byte magenta = ConvertRelativeToByte(groups[2].Value);
                byte yellow = ConvertRelativeToByte(groups[3].Value);
                byte black = ConvertRelativeToByte(groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(groups[5].Value))
                {
                    alpha = ConvertRelativeToByte(groups[5].Value);
                }

                return new Model.Color.CmykColor(cyan, magenta, yellow, black, alpha);
            }

            // Group 5 is an optional alpha percentage, and group 7 is preview text that is not
            // used.
            match = LabColorRegex.Match(color);

            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                // The a and b values must fit -128..127, otherwise Convert.ToSByte throws
                // OverflowException even though the regex matched.
                sbyte a = System.Convert.ToSByte(match.Groups[2].Value);
                sbyte b = System.Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    alpha = ConvertPercentToByte(match.Groups[5].Value);
                }

                return new LabColor(l, a, b, alpha);
            }

            match = SpotColorRegex.Match(color);

            if (match.Success)
            {
                // Quotes are stripped so that spot('Name',…) and spot("Name",…) give the same ink
                // name.
                string name = match.Groups[1].Value.Replace("\"", "").Replace("'", "");
                // The alternative colour goes back through this parser, so it may be any form
                // handled here, or null when unrecognised.
                Color tintColor = ParseWebColor(match.Groups[2].Value);
                // Solidity defaults to 1 when the argument is omitted; it is read with the
                // invariant culture, e.g. "0.5".
                float hiding = string.IsNullOrEmpty(match.Groups[4].Value) ? 1 : System.Convert.ToSingle(match.Groups[4].Value, CultureInfo.InvariantCulture);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[7].Value))
                {
                    // Group 7 holds the percentage that ConvertToSpotString writes from the tint.
                    alpha = ConvertPercentToByte(match.Groups[7].Value);
                }

                // The percentage is passed as the second constructor argument and 255 as the
                // third.
                return new SpotColor(new Ink(name, tintColor, hiding), alpha, 255);
            }

            if (TryParseNamedColor(color,out var namedColor))
                return namedColor;

            return null;
        }

        /// <summary>
        /// System.Drawing.ColorTranslator.FromHtml accepts HTML colour names and "#" hex notation;
        /// it throws on unknown text, and the catch turns that into false.
        /// </summary>
        private static bool TryParseNamedColor(string colorName, out RgbColor result)
        {
            result = null;
            try
            {
                var colorTranslated = System.Drawing.ColorTranslator.FromHtml(colorName);
                // FromHtml returns Color.Empty for an empty string, so that case is also reported
                // as not parsed.
                if(colorTranslated != System.Drawing.Color.Empty)
                {
                    result = RgbColors.FromGdiPlusColor(colorTranslated);
                    return true;
                }                
                return false;
            }
            catch (Exception) {
                return false;
            }            
        }

        /// <summary>
        /// Same order and formats as ParseWebColor, but it builds GraphicsMill colour objects
        /// directly rather than going through ParseWebRgbColor.
        /// </summary>
        public static GraphicsMill.Color ParseWebColorGm(string color)
        {
            Match match = htmlRGBA.Match(color);

            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                double alpha = System.Convert.ToDouble(match.Groups[4].Value, CultureInfo.InvariantCulture.NumberFormat) * 255;
                alpha = Math.Min(255, Math.Max(0, alpha));
                byte alphaByte = System.Convert.ToByte(alpha);

                return new GraphicsMill.RgbColor(red, green, blue, alphaByte);

            }

            match = htmlRGB.Match(color);

            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                return new GraphicsMill.RgbColor(red, green, blue, 255);
            }


            match = HtmlDeviceCMYK.Match(color);

            if (match.Success)
            {
                byte cyan = System.Convert.ToByte(match.Groups[1].Value);
                byte magenta = System.Convert.ToByte(match.Groups[2].Value);
                byte yellow = System.Convert.ToByte(match.Groups[3].Value);
                byte black = System.Convert.ToByte(match.Groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                    // Same fractional alpha as in ParseWebColor, e.g. "1" gives 255.
                    alpha = ConvertRelativeToByte(match.Groups[6].Value);
                }

                return new CmykColor(cyan, magenta, yellow, black, alpha);
            }


            if (IsValidPercentCmyk(color, out GroupCollection groups))
            {
                byte cyan = ConvertPercentToByte(groups[1].Value);
                byte magenta = ConvertPercentToByte(groups[2].Value);
                byte yellow = ConvertPercentToByte(groups[3].Value);
                byte black = ConvertPercentToByte(groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(groups[5].Value))
                {
                    alpha = ConvertPercentToByte(groups[5].Value);
                }

                return new CmykColor(cyan, magenta, yellow, black, alpha);
            }

            if (IsValidRelativeCmyk(color, out groups))
            {
                byte cyan = ConvertRelativeToByte(groups[1].Value);
                byte magenta = ConvertRelativeToByte(groups[2].Value);
                byte yellow = ConvertRelativeToByte(groups[3].Value);
                byte black = ConvertRelativeToByte(groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(groups[5].Value))
                {
                    alpha = ConvertRelativeToByte(groups[5].Value);
                }

                return new CmykColor(cyan, magenta, yellow, black, alpha);
            }

            match = LabColorRegex.Match(color);

            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                sbyte a = System.Convert.ToSByte(match.Groups[2].Value);
                sbyte b = System.Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    alpha = ConvertPercentToByte(match.Groups[5].Value);
                }

                return new GraphicsMill.LabColor(l, a, b, alpha);
            }

            match = SpotColorRegex.Match(color);

            if (match.Success)
            {
                string name = match.Groups[1].Value.Replace("\"", "").Replace("'", "");
                // The nested alternative colour is parsed by this same method, so it is also a
                // GraphicsMill colour, or null if unrecognised.
                GraphicsMill.Color tintColor = ParseWebColorGm(match.Groups[2].Value);
                float hiding = string.IsNullOrEmpty(match.Groups[4].Value) ? 1 : System.Convert.ToSingle(match.Groups[4].Value, CultureInfo.InvariantCulture);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[7].Value))
                {
                    alpha = ConvertPercentToByte(match.Groups[7].Value);
                }

                // Solidity is set through the Ink initializer, and the group 7 percentage is the
                // only other argument to the spot colour.
                return new GraphicsMill.SpotColor(new GraphicsMill.Ink(name, tintColor) { Solidity = hiding }, alpha);
            }

            try
            {
                // Named and hex colours are tried last; returning the System.Drawing.Color relies
                // on an implicit conversion to GraphicsMill.Color.
                System.Drawing.Color namedColor = System.Drawing.ColorTranslator.FromHtml(color);
                if (namedColor != System.Drawing.Color.Empty)
                {
                    return namedColor;
                }
            }
            catch (Exception) { }

            return null;
        }
        #endregion


        #region "Conversion from GraphicsMill color to html"
        /// <summary>
        /// Every channel, alpha included, is written as a rounded percentage, which HtmlPercentCMYK
        /// reads back. Example: C = 128 gives "50%", which parses back to 128. Rounding loses
        /// precision, since C = 1 becomes "0%" and parses back to 0.
        /// </summary>
        public static string ConvertToPercentCmykWebColor(CmykColor color, string rgbPreview = null)
        {
            if (rgbPreview == null)
            {
                return "cmyk(" + ToPercentString(color.C) + "," + ToPercentString(color.M) + "," + ToPercentString(color.Y) + "," + ToPercentString(color.K) + "," + ToPercentString(color.A) + ")";
            }

            return "cmyk(" + ToPercentString(color.C) + "," + ToPercentString(color.M) + "," + ToPercentString(color.Y) + "," + ToPercentString(color.K) + "," + ToPercentString(color.A) + "," + rgbPreview + ")";
        }
        /// <summary>
        /// Ink components stay raw bytes, but alpha is written as a 0–1 fraction; that is the mix
        /// HtmlDeviceCMYK and ParseWebColor expect, e.g. A = 255 gives "1".
        /// </summary>
        public static string ConvertToDeviceCmykWebColor(CmykColor color, string rgbPreview)
        {
            return string.Format("device-cmyk({0},{1},{2},{3},{4},{5})", color.C, color.M, color.Y, color.K, ToRelativeString(color.A), rgbPreview);
        }
        /// <summary>
        /// Every channel, alpha included, is divided by 255 and written with the invariant culture,
        /// e.g. 128 gives "0.5019608".
        /// </summary>
        public static string ConvertToRelativeCmykWebColor(CmykColor color, string rgbPreview)
        {
            return "cmyk(" + ToRelativeString(color.C) + "," + ToRelativeString(color.M) + "," + ToRelativeString(color.Y) + "," + ToRelativeString(color.K) + "," + ToRelativeString(color.A) + "," + rgbPreview + ")";
        }

        /// <summary>
        /// Opaque colours use the shorter rgb() form; otherwise alpha is written as a fraction,
        /// e.g. 128 gives "0.5019608", which parses back as 0.5019608*255 ≈ 128.
        /// </summary>
        public static string ConvertToWebColor(RgbColor color)
        {
            float alpha = color.Alpha / 255f;

            if (color.Alpha != 255)
            {
                return string.Format("rgba({0},{1},{2},{3})", color.R, color.G, color.B, alpha.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }

            return string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
        }

        public static string ConvertToWebColor(GraphicsMill.RgbColor color)
        {
            float alpha = color.A / 255f;

            if (color.A != 255)
            {
                return string.Format("rgba({0},{1},{2},{3})", color.R, color.G, color.B, alpha.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            
            return string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
        }

        /// <summary>
        /// Alpha is dropped; e.g. R = 255, G = 128, B = 0 gives "#FF8000".
        /// </summary>
        public static string ConvertToHexColor(GraphicsMill.RgbColor color)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        public static string ConvertToHexColor(RgbColor color)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
        #endregion

        #region "Parse xml gm colors"
        /// <summary>
        /// The style keys are "color", "ink-name", "ink-solidity" and "ink-color", each optionally
        /// prefixed (e.g. "pen-"); only the first value of each array is used. A missing colour key
        /// gives null, and missing ink keys are passed on as null.
        /// </summary>
        public static Color ParseXmlColor(Dictionary<string, string[]> styles, string prefix = "")
        {
            var colorKey = prefix + "color";

            if (!styles.ContainsKey(colorKey))
            {
                return null;
            }

            var inkNameKey = prefix + "ink-name";
            var inkSolidityKey = prefix + "ink-solidity";
            var inkColorKey = prefix + "ink-color";

            return ParseXmlColor(styles[colorKey][0], styles.ContainsKey(inkNameKey) ? styles[inkNameKey][0] : null, styles.ContainsKey(inkSolidityKey) ? styles[inkSolidityKey][0] : null, styles.ContainsKey(inkColorKey) ? styles[inkColorKey][0] : null);
        }

        /// <summary>
        /// The XML patterns take only byte integers. Four values inside "rgb(" mean RGBA, not a
        /// separate "rgba(" name. A trailing semicolon is optional.
        /// </summary>
        static Regex gmXmlRGBA = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        static Regex gmXmlRGB = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Groups 1–4 hold C, M, Y and K, and group 6 holds the optional alpha byte.
        /// </summary>
        static Regex gmXmlCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*(\,\s*(\d{1,3}))?\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        static Regex gmXmlLab = new Regex(@"^\s*lab\(\s*(\d{1,3})\s*,\s*(-*\d{1,3})\s*,\s*(-*\d{1,3})\s*(,\s*(\d{1,3}))?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Spot colours carry only two numbers here, and the ink itself comes from the separate
        /// ink-* style values.
        /// </summary>
        static Regex gmXmlSpot = new Regex(@"^\s*spot\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        #endregion


        #region "Parse web colors"
        /// <summary>
        /// Groups: 1–4 are C, M, Y, K bytes, 6 is an optional fractional alpha (7 its decimal part)
        /// and 9 is any trailing preview text.
        /// </summary>
        public static Regex HtmlDeviceCMYK = new Regex(@"^\s*device-cmyk\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,3})\s*(\,\s*(\d{1,}(\.\d{1,})?))?\s*(\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// The non-capturing wrappers keep the component groups at 1–4, the alpha at 5 and the
        /// preview at 6.
        /// </summary>
        public static Regex HtmlPercentCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*,\s*(\d{1,}(?:\.\d{1,})?)%\s*(?:\,\s*(\d{1,}(?:\.\d{1,})?)%)?\s*(?:\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        public static Regex HtmlRelativeCMYK = new Regex(@"^\s*cmyk\(\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*,\s*(\d{1,}(?:\.\d{1,})?)\s*(?:\,\s*(\d{1,}(?:\.\d{1,})?))?\s*(?:\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        public static Regex LabColorRegex = new Regex(@"^\s*lab\(\s*(\d{1,3})\s*,\s*(-*\d{1,3})\s*,\s*(-*\d{1,3})\s*(,\s*(\d{1,3})%)?\s*(\,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Groups: 1 is the ink name (no parentheses allowed), 2 is a three- or four-letter colour
        /// function without nested parentheses, 4 is the solidity (one integer digit, optional
        /// fraction), 7 is a percentage and 9 is preview text.
        /// </summary>
        public static Regex SpotColorRegex = new Regex(@"^\s*spot\(\s*([^()]*)\s*,\s*(.{3,4}\([^()]*\))\s*(,\s*(\d{1}(\.\d{1,})?))?\s*(,\s*(\d{1,3})%)?\s*(,\s*(.*)\s*)?\)\s*;{0,1}\s*$", RegexOptions.Compiled);

        /// <summary>
        /// Alpha needs at least one digit before any decimal point.
        /// </summary>
        private static Regex htmlRGBA = new Regex(@"^\s*rgba\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\,\s*(\d{1,}(\.\d{1,})?)\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);
        private static Regex htmlRGB = new Regex(@"^\s*rgb\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)\s*;{0,1}\s*$", RegexOptions.Compiled);

       


        #endregion

        #region "Parse gm colors"
        /// <summary>
        /// Unlike the web parsers, a string that matches no pattern yields a default-constructed
        /// RgbColor rather than null.
        /// </summary>
        public static Color ParseXmlColor(string color,
            string inkName = null,
            string inkSolidity = null,
            string inkColor = null)
        {
            //rgb(r,g,b,a)
            Match match = gmXmlRGBA.Match(color);
            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);
                // Alpha is a plain byte here, not a fraction as in the web rgba form.
                byte alpha = System.Convert.ToByte(match.Groups[4].Value);

                return new RgbColor(red, green, blue, alpha);
            }
            //rgb(r,g,b)
            match = gmXmlRGB.Match(color);
            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                return new RgbColor(red, green, blue, 255);
            }

            //cmyk(c,m,y,k)
            //cmyk(c,m,y,k,a)
            match = gmXmlCMYK.Match(color);
            if (match.Success)
            {
                byte cyan = System.Convert.ToByte(match.Groups[1].Value);
                byte magenta = System.Convert.ToByte(match.Groups[2].Value);
                byte yellow = System.Convert.ToByte(match.Groups[3].Value);
                byte black = System.Convert.ToByte(match.Groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                    alpha = System.Convert.ToByte(match.Groups[6].Value);
                }

                return new Model.Color.CmykColor(cyan, magenta, yellow, black, alpha);
            }

            //lab(L,a,b)
            //lab(L,a,b,alpha)
            match = gmXmlLab.Match(color);
            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                sbyte a = System.Convert.ToSByte(match.Groups[2].Value);
                sbyte b = System.Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    alpha = System.Convert.ToByte(match.Groups[5].Value);
                }

                return new LabColor(l, a, b, alpha);
            }

            match = gmXmlSpot.Match(color);

            // A spot string without all three ink values falls through to the default colour
            // below.
            if (match.Success && inkName != null && inkColor != null && inkSolidity != null)
            {
                string name = inkName.Replace("\"", "").Replace("'", "");
                // The ink colour is parsed recursively with no ink values, so it cannot itself be
                // a spot colour.
                Color tintColor = ParseXmlColor(inkColor);
                float solidity = System.Convert.ToSingle(inkSolidity);
                // Group 1 is taken as alpha and group 2 as tint for the model SpotColor
                // constructor.
                byte alpha = System.Convert.ToByte(match.Groups[1].Value);
                byte tint = System.Convert.ToByte(match.Groups[2].Value);

                return new SpotColor(new Ink(name, tintColor, solidity), alpha, tint);
            }

            return new RgbColor();

        }

        /// <summary>
        /// Mirror of ParseXmlColor that builds GraphicsMill types; it reads back the strings
        /// produced by ConvertToGmXmlColor.
        /// </summary>
        public static GraphicsMill.Color ParseGmXmlColor(string color,
           string inkName = null,
           string inkSolidity = null,
           string inkColor = null)
        {
            //rgb(r,g,b,a)
            Match match = gmXmlRGBA.Match(color);
            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);
                byte alpha = System.Convert.ToByte(match.Groups[4].Value);

                return new GraphicsMill.RgbColor(red, green, blue, alpha);
            }
            //rgb(r,g,b)
            match = gmXmlRGB.Match(color);
            if (match.Success)
            {
                byte red = System.Convert.ToByte(match.Groups[1].Value);
                byte green = System.Convert.ToByte(match.Groups[2].Value);
                byte blue = System.Convert.ToByte(match.Groups[3].Value);

                return new GraphicsMill.RgbColor(red, green, blue, 255);
            }

            //cmyk(c,m,y,k)
            //cmyk(c,m,y,k,a)
            match = gmXmlCMYK.Match(color);
            if (match.Success)
            {
                byte cyan = System.Convert.ToByte(match.Groups[1].Value);
                byte magenta = System.Convert.ToByte(match.Groups[2].Value);
                byte yellow = System.Convert.ToByte(match.Groups[3].Value);
                byte black = System.Convert.ToByte(match.Groups[4].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[6].Value))
                {
                    alpha = System.Convert.ToByte(match.Groups[6].Value);
                }

                return new GraphicsMill.CmykColor(cyan, magenta, yellow, black, alpha);
            }

            //lab(L,a,b)
            //lab(L,a,b,alpha)
            match = gmXmlLab.Match(color);
            if (match.Success)
            {
                byte l = System.Convert.ToByte(match.Groups[1].Value);
                sbyte a = System.Convert.ToSByte(match.Groups[2].Value);
                sbyte b = System.Convert.ToSByte(match.Groups[3].Value);
                byte alpha = 255;

                if (!string.IsNullOrEmpty(match.Groups[5].Value))
                {
                    alpha = System.Convert.ToByte(match.Groups[5].Value);
                }

                return new GraphicsMill.LabColor(l, a, b, alpha);
            }

            match = gmXmlSpot.Match(color);

            if (match.Success && inkName != null && inkColor != null && inkSolidity != null)
            {
                string name = inkName.Replace("\"", "").Replace("'", "");
                GraphicsMill.Color tintColor = ParseGmXmlColor(inkColor);
                float solidity = System.Convert.ToSingle(inkSolidity);
                // Group 1 is read as the tint and group 2 as the alpha, matching the
                // spot(Tint,Alpha) order written by ConvertToGmXmlColor.
                byte alpha = System.Convert.ToByte(match.Groups[2].Value);
                byte tint = System.Convert.ToByte(match.Groups[1].Value);

                return new GraphicsMill.SpotColor(new GraphicsMill.Ink(name, tintColor) { Solidity = solidity }, tint, alpha);
            }

            // Unrecognised input yields a default GraphicsMill.RgbColor, not null.
            return new GraphicsMill.RgbColor();
        }

        /// <summary>
        /// Same key scheme and null behaviour as the dictionary overload of ParseXmlColor.
        /// </summary>
        public static GraphicsMill.Color ParseGmXmlColor(Dictionary<string, string[]> styles, string prefix = "")
        {
            var colorKey = prefix + "color";

            if (!styles.ContainsKey(colorKey))
            {
                return null;
            }

            var inkNameKey = prefix + "ink-name";
            var inkSolidityKey = prefix + "ink-solidity";
            var inkColorKey = prefix + "ink-color";

            return ParseGmXmlColor(styles[colorKey][0], styles.ContainsKey(inkNameKey) ? styles[inkNameKey][0] : null, styles.ContainsKey(inkSolidityKey) ? styles[inkSolidityKey][0] : null, styles.ContainsKey(inkColorKey) ? styles[inkColorKey][0] : null);
        }
        #endregion

        #region "Generate gm xml colors"
        /// <summary>
        /// A null argument gives false, since every `as` test then yields null.
        /// </summary>
        public static bool IsColorSupported(GraphicsMill.Color color)
        {
            return (color as GraphicsMill.RgbColor) != null ||
                (color as GraphicsMill.CmykColor) != null ||
                (color as GraphicsMill.GrayscaleColor) != null ||
                (color as GraphicsMill.LabColor) != null ||
                (color as GraphicsMill.SpotColor) != null;
        }

        /// <summary>
        /// Writes the byte-only XML form that ParseGmXmlColor reads, e.g. an opaque red gives
        /// "rgb(255,0,0,255)". Any type without a branch below, grayscale included, yields null.
        /// </summary>
        public static string ConvertToGmXmlColor(GraphicsMill.Color color)
        {
            GraphicsMill.RgbColor rgbColor = color as GraphicsMill.RgbColor;
            if (rgbColor != null)
            {
                return string.Format("rgb({0},{1},{2},{3})", rgbColor.R, rgbColor.G, rgbColor.B, rgbColor.A);
            }

            GraphicsMill.CmykColor cmykColor = color as GraphicsMill.CmykColor;
            if (cmykColor != null)
            {
                return string.Format("cmyk({0},{1},{2},{3},{4})", cmykColor.C, cmykColor.M, cmykColor.Y, cmykColor.K, cmykColor.A);
            }

            GraphicsMill.LabColor labColor = color as GraphicsMill.LabColor;
            if (labColor != null)
            {
                // The alpha is written as a bare byte with no '%', which is the form gmXmlLab
                // reads in group 5.
                return string.Format("lab({0},{1},{2},{3})", labColor.L, labColor.A, labColor.B, labColor.Alpha);
            }

            GraphicsMill.SpotColor spotColor = color as GraphicsMill.SpotColor;
            if (spotColor != null)
            {
                // Only tint and alpha are written; the readers expect the ink in separate
                // ink-name, ink-solidity and ink-color style values.
                return string.Format("spot({0},{1})", spotColor.Tint, spotColor.Alpha);
            }

            return null;
        }
        #endregion

        private static string ToRelativeString(byte colorComponent)
        {
            // E.g. 64 gives 64/255 = "0.2509804", written with '.' regardless of culture.
            return (colorComponent / 255f).ToString(CultureInfo.InvariantCulture.NumberFormat);
        }
        private static string ToPercentString(byte colorComponent)
        {
            // Math.Round rounds half to even, e.g. 191 gives 74.9, which becomes 75.
            double roundedValue = Math.Round((colorComponent / 255f) * 100);
            // The escaped '%' is a literal, so the custom format does not multiply the value by
            // 100 again; 75 is written as "75%".
            return roundedValue.ToString("0\\%", CultureInfo.InvariantCulture.NumberFormat);
        }

        private static byte ConvertPercentToByte(string percentValue)
        {  
            // The regexes guarantee digits only, so this parses with '.' as the separator
            // regardless of the current culture.
            double value = System.Convert.ToDouble(percentValue, CultureInfo.InvariantCulture.NumberFormat);

            // Out-of-range percentages are clamped, so "150" gives 255 instead of overflowing the
            // byte.
            value = Math.Min(100, Math.Max(0, value));

            return System.Convert.ToByte(Math.Round((value * 255d) / 100, MidpointRounding.AwayFromZero));
        }

        private static bool IsValidRelativeCmyk(string color, out GroupCollection groups)
        {
            // Groups are set to null on failure, so callers must check the return value before
            // indexing them.
            Match match = HtmlRelativeCMYK.Match(color);
            
            if (!match.Success)
            {
                groups = null;
                return false;
            }

            groups = match.Groups;
            // The validator receives the full string, the groups and the upper bound 1 for
            // fractional components; Validate runs before true is returned.
            var validator = new CmykComponentValidator(color, groups, 1);

            validator.Validate();

            return true;
        }

        private static bool IsValidPercentCmyk(string color, out GroupCollection groups)
        {
            Match match = HtmlPercentCMYK.Match(color);

            if (!match.Success)
            {
                groups = null;
                return false;
            }

            groups = match.Groups;
            // Same check as for fractional CMYK, with 100 as the bound for percentages.
            var validator = new CmykComponentValidator(color,groups,100);

            validator.Validate();

            return true;
        }

        private static byte ConvertRelativeToByte(string relativeValue)
        {
            // E.g. "0.25" gives 63.75, which rounds away from zero to 64; values above 1 clamp to
            // 255.
            double value = System.Convert.ToDouble(relativeValue, CultureInfo.InvariantCulture.NumberFormat) * 255;

            value = Math.Min(255, Math.Max(0, value));

            return System.Convert.ToByte(Math.Round(value, MidpointRounding.AwayFromZero));
        }
        
        /// <summary>
        /// Rewrites every span style's colour and pen colour into a palette index and returns the
        /// new text with the palette. When a palette is passed in, that same list is handed to
        /// AddColorToPalette and returned, so colours already in it keep their indexes.
        /// </summary>
        public static Tuple<string, List<Color>> GetTextAndPalette(string text, List<Color> palette = null)
        {
            if (palette == null)
            {
                palette = new List<Color>();
            }
            Func<Dictionary<string, string[]>, bool> checkColors = (styles) =>
            {
                Func<string, bool> parseFunc = (prefix) =>
                {
                    var colorKey = prefix + "color";

                    if (styles.ContainsKey(colorKey))
                    {
                        // The colour key is known to exist, so this never returns null;
                        // unrecognised strings become a default RgbColor, which still receives an
                        // index.
                        var color = ParseXmlColor(styles, prefix);
                        int index = RichTextBuilder.AddColorToPalette(palette, color);

                        // The colour value becomes just the index returned by AddColorToPalette,
                        // e.g. "3".
                        styles[colorKey] = new string[] { index.ToString() };
                        if (color is SpotColor)
                        {
                            // The ink values are no longer needed once the palette entry holds the
                            // spot colour, so they are removed from the style.
                            styles.Remove(prefix + "ink-name");
                            styles.Remove(prefix + "ink-solidity");
                            styles.Remove(prefix + "ink-color");
                        }


                        return true;
                    }
                    return false;
                };

                // Both prefixes are evaluated before combining, so the pen colour is still
                // converted when the plain colour was; a bare `||` would skip it.
                var isParsed = parseFunc("");
                var isPenParsed = parseFunc("pen-");
                return isParsed || isPenParsed;
            };

            // ProcessSpanStyles receives the callback and returns the rewritten text.
            text = TextUtils.ProcessSpanStyles(text, checkColors);
            
            return new Tuple<string, List<Color>>(text, palette);
        }
    }
}
