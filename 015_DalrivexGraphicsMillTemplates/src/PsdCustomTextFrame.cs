/*
 * Turns a PSD text frame into a subclass copy whose frame font name and per-span font names can be
 * changed. The constructor assigns the source frame's layer, text, geometry and formatting
 * properties and sets both resolutions through SetDpiX and SetDpiY. It then replaces the formatted
 * text with a CustomTextSpan copy of each span.
 */
using Dalrivex.GraphicsMill.Codecs.Psd;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dalrivex.GraphicsMill.Templates
{
    public class PsdCustomTextFrame : PsdTextFrame
    {
        public PsdCustomTextFrame(PsdTextFrame textFrame)
        {
            Opacity = textFrame.Opacity;
            Name = textFrame.Name;
            IsLocked = textFrame.IsLocked;
            IsVisible = textFrame.IsVisible;
            BlendMode = textFrame.BlendMode;
            X = textFrame.X;
            Y = textFrame.Y;
            Effects = textFrame.Effects;
            VectorMask = textFrame.VectorMask;
            Color = textFrame.Color;
            FauxBold = textFrame.FauxBold;
            FauxItalic = textFrame.FauxItalic;
            Caps = textFrame.Caps;
            FontName = textFrame.FontName;
            FontSize = textFrame.FontSize;
            DigitType = textFrame.DigitType;

            HorizontalScale = textFrame.HorizontalScale;
            IsVertical = textFrame.IsVertical;
            Justification = textFrame.Justification;
            Leading = textFrame.Leading;
            Path = textFrame.Path;
            PathEndPoint = textFrame.PathEndPoint;
            PathStartPoint = textFrame.PathStartPoint;
            Raw = textFrame.Raw;
            Strikeout = textFrame.Strikeout;
            Text = textFrame.Text;
            TextBox = textFrame.TextBox;
            Tracking = textFrame.Tracking;
            Transform = textFrame.Transform;
            Underline = textFrame.Underline;
            VerticalScale = textFrame.VerticalScale;

            SetDpiX(textFrame.DpiX);
            SetDpiY(textFrame.DpiY);

            Paragraphs = textFrame.Paragraphs;
            Paragraph = textFrame.Paragraph;

            // Each span is wrapped so that CustomFormattedText can cast it and expose SetFontName
            // for that span.
            List<TextSpan> textSpans = new List<TextSpan>();
            foreach (TextSpan span in textFrame.FormattedText)
            {
                textSpans.Add(new CustomTextSpan(span));
            }

            FormattedText = textSpans.AsReadOnly();
        }

        /// <summary>
        /// Replaces only the frame-level font name; spans keep their own until they are changed
        /// through CustomFormattedText.
        /// </summary>
        public void SetFontName(string fontName)
        {
            FontName = fontName;
        }

        /// <summary>
        /// Builds a new read-only list on each access; the cast holds as long as FormattedText
        /// contains only CustomTextSpan items, which is how the constructor sets it up.
        /// </summary>
        public ReadOnlyCollection<CustomTextSpan> CustomFormattedText { get { return base.FormattedText.Cast<CustomTextSpan>().ToList().AsReadOnly(); } }
    }
}
