/*
 * Builds an image item from a template image and a PDF reader.
 */
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public interface IPdfImageTemplateParser
    {
        ImageItem Parse(TemplateImage image, PdfReader imageReader);
    }
}
