using System.Drawing;
using System.IO;

using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    /// <summary>
    /// Interface for a class, which parses a PDF file and populates surface's
    /// design and preview containers
    /// </summary>
    public interface IPdfParser
    {
        /// <summary>
        /// Fills both the design container and the preview container of the surface.
        /// </summary>
        void FillSurfaceContainers(Surface surface, PdfReader reader, 
            TemplateImage templateImage, SurfaceTemplate template);

        /// <summary>
        /// Print area for the given design bounds.
        /// </summary>
        PrintArea GetPrintArea(PdfReader reader, SurfaceTemplate template, RectangleF designBounds);

        /// <summary>
        /// Reads a mockup container from a PDF.
        /// </summary>
        MockupContainer ParseMockup(PdfReader reader, TemplateImage mockupImage);

        /// <summary>
        /// Returns the size of the PDF document.
        /// For the case of legacy behavior, returns the size of the BleedBox or the CropBox.
        /// For the case of correct behavior, returns the size of the TrimBox
        /// </summary>
        /// <param name="image">The PDF content</param>
        /// <returns>Size of the PDF document</returns>
        SizeF GetTemplateSize(Stream image, PdfBleedBoxMode bleedBoxMode);
    }
}
