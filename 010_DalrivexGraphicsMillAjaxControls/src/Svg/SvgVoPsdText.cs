/*
 * Maps a PSD text object to SVG attributes. The attribute list first yields every attribute of the
 * base text, then a set of namespaced attributes for the text's original formatting and a
 * custom-font flag. Each attribute pairs a default string with a getter delegate that formats the
 * property and a setter delegate that parses a string back into it, so one list serves both
 * writing and reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalrivex.Svg;
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
    public class SvgVoPsdText : SvgVoText
    {
        public SvgVoPsdText()
        {
            // Agrees with the "true" default string and parse fallback given to the custom-font
            // attribute.
            this.CustomFont = true;
        }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            IEnumerable<SvgAttribute> baseAttributes = base.GetAttributes();
            // A null base list is skipped rather than enumerated, so only the added attributes are
            // yielded.
            if (baseAttributes != null)
            {
                foreach (SvgAttribute attr in baseAttributes)
                {
                    yield return attr;
                }
            }
            // The parse fallback is Left, the same as the default string passed in.
            yield return new SvgAttribute("original-alignment", TextAlignment.Left.ToString(), "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalAlignment.ToString(); },
                delegate (string v) { this.OriginalAlignment = SvgAttribute.ParseEnumAttribute<TextAlignment>(v, TextAlignment.Left); });
            // Booleans are written in lowercase, so True becomes "true" and matches the "false"
            // default string.
            yield return new SvgAttribute("original-bold", "false", "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalBold.ToString().ToLowerInvariant(); },
                delegate (string v) { this.OriginalBold = SvgAttribute.ParseBooleanAttribute(v, false); });
            yield return new SvgAttribute("original-fontname", null, "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalFontName; },
                delegate (string v) { this.OriginalFontName = v; });
            // No default string is given, yet a failed parse falls back to 12; invariant culture
            // writes 10.5 as "10.5" rather than "10,5".
            yield return new SvgAttribute("original-fontsize", null, "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalFontSize.ToString(CultureInfo.InvariantCulture); },
                delegate (string v) { this.OriginalFontSize = SvgAttribute.ParseFloatAttribute(v, 12); });
            yield return new SvgAttribute("original-italic", "false", "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalItalic.ToString().ToLowerInvariant(); },
                delegate (string v) { this.OriginalItalic = SvgAttribute.ParseBooleanAttribute(v, false); });
            yield return new SvgAttribute("original-text", null, "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalText; },
                delegate (string v) { this.OriginalText = v; });
            yield return new SvgAttribute("original-underline", "false", "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalUnderline.ToString().ToLowerInvariant(); },
                delegate (string v) { this.OriginalUnderline = SvgAttribute.ParseBooleanAttribute(v, false); });
            // Weight uses invariant formatting and a parse fallback of 0, the same as its default
            // string.
            yield return new SvgAttribute("original-weight", "0", "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.OriginalWeight.ToString(CultureInfo.InvariantCulture); },
                delegate (string v) { this.OriginalWeight = SvgAttribute.ParseIntAttribute(v, 0); });
            yield return new SvgAttribute("custom-font", "true", "http://www.vectorobjects.example/graphicsmill/vectorobjects",
                delegate () { return this.CustomFont.ToString().ToLowerInvariant(); },
                delegate (string v) { this.CustomFont = SvgAttribute.ParseBooleanAttribute(v, true); });
        }


        #region Properties

        /// <summary>
        /// Each property below is bound to one namespaced attribute in the list above.
        /// </summary>
        public TextAlignment OriginalAlignment { get; set; }

        public bool OriginalBold { get; set; }

        public string OriginalFontName { get; set; }

        public Single OriginalFontSize { get; set; }

        public bool OriginalItalic { get; set; }

        public string OriginalText { get; set; }

        public bool OriginalUnderline { get; set; }

        public int OriginalWeight { get; set; }

        /// <summary>
        /// The constructor sets this to true, and the attribute parser also falls back to true.
        /// </summary>
        public bool CustomFont { get; set; }

        #endregion

    }
}
