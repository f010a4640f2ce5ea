/*
 * Subclasses a PSD text span so its font name can be changed; the constructor passes every
 * formatting value and the text of an existing span into the base constructor.
 */
using Dalrivex.GraphicsMill.Codecs.Psd;
using System;

namespace Dalrivex.GraphicsMill.Templates
{
    public class CustomTextSpan : TextSpan
    {
        public CustomTextSpan(TextSpan textSpan) : base(textSpan.FontSize, textSpan.FontName, textSpan.Color, textSpan.Caps,
                                                        textSpan.Tracking, textSpan.HorizontalScale, textSpan.VerticalScale,
                                                        textSpan.FauxBold, textSpan.FauxItalic, textSpan.Underline, textSpan.Strikeout,
                                                        textSpan.Leading, textSpan.String, textSpan.DigitType, textSpan.OpenTypeFeatures)
        { }

        /// <summary>
        /// Replaces only this span's font name, which was copied from the source span.
        /// </summary>
        public void SetFontName(string fontName)
        {
            FontName = fontName;
        }

    }
}
