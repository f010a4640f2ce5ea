/*
 * Returns the caller's design bounds unchanged as the print area, with no margins and the reader
 * left unused.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs;
using System.Drawing;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class IgnoreBleedPdfPrintAreaExtractor : IPdfPrintAreaExtractor
    {
        public PrintArea GetPrintArea(PdfReader reader, RectangleF designBounds)
        {
            return new PrintArea(designBounds, null, null, null, null);
        }
    }
}
