using System;

using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    /// <summary>
    /// Interface for a class, which parses a PDF file and populates
    /// a Mockup Container with items.
    /// </summary>
    public interface IPdfMockupParser
    {
        /// <summary>
        /// Parses the given PDF file and intializes the Mockup Container with items in it.
        /// </summary>
        MockupContainer Parse(PdfReader reader, TemplateImage mockupImage);
    }
}
