/*
 * Maps the model's PDF text output mode to the graphics library's enum as an extension method.
 * Text stays text, and Auto, VectorPath and any other value become vector paths.
 */
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Common
{
    public static class GmPdfTextOutputModeConverter
    {
        public static PdfTextOutputMode ConvertToGm(this Model.Configuration.PdfTextOutputMode textOutputMode)
        {
            switch (textOutputMode)
            {
                case Model.Configuration.PdfTextOutputMode.Auto:
                case Model.Configuration.PdfTextOutputMode.VectorPath:
                    return PdfTextOutputMode.VectorPath;
                case Model.Configuration.PdfTextOutputMode.Text:
                    return PdfTextOutputMode.Text;
                default:
                    return PdfTextOutputMode.VectorPath;
            }
        }
    }
}
