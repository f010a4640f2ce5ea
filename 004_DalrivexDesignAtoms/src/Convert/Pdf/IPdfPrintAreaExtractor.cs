/*
 * Gets a print area from a PDF reader, given the design bounds as a rectangle.
 */
using System.Drawing;

using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public interface IPdfPrintAreaExtractor
    {
        PrintArea GetPrintArea(PdfReader reader, RectangleF designBounds);
    }
}
