/*
 * Derives a print area from the first frame's PDF boxes. The trim box becomes the area, and two
 * margins measure the nesting of trim inside bleed inside media. The designBounds argument is not
 * used.
 */
using Dalrivex.DesignAtoms.Drawing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs;
using System.Drawing;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class DefaultPdfPrintAreaExtractor : IPdfPrintAreaExtractor
    {
        public PrintArea GetPrintArea(PdfReader reader, RectangleF designBounds)
        {
            PdfFrame frame = reader.Frames[0];
            System.Drawing.RectangleF bleedBox = frame.BleedBox;

            // Each side is the gap between trim box and bleed box. For example, a trim left of 10
            // and a bleed left of 4 give a left bleed margin of 6.
            var bleedMargin = new Margin(
                frame.TrimBox.Left - bleedBox.Left,
                frame.TrimBox.Top - bleedBox.Top,
                bleedBox.Right - frame.TrimBox.Right,
                bleedBox.Bottom - frame.TrimBox.Bottom
                );


            // Each side is the gap from the bleed box out to the media box. The values are
            // non-negative only while the bleed box lies inside the media box.
            var designMargin = new Margin(
                bleedBox.Left - frame.MediaBox.Left,
                bleedBox.Top - frame.MediaBox.Top,
                frame.MediaBox.Right - bleedBox.Right,
                frame.MediaBox.Bottom - bleedBox.Bottom
                );

            return new PrintArea(new RectangleF(frame.TrimBox.Left, frame.TrimBox.Top, frame.TrimBox.Width, frame.TrimBox.Height), null, null, bleedMargin, designMargin);

        }

    }
}
