/*
 * Collects a source image's format, size, resolution and pixel format from a file or stream. A
 * positive page index is served only from PDF pages, SVG goes through a reader factory with fonts
 * from the font service, and other formats go through CcImageReader. All of these paths end in
 * Init, which copies the values.
 */
using System.IO;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;

namespace Dalrivex.DesignAtoms.Common
{
    public class SourceImageParamsReader : ISourceImageParamsReader
    {
        private readonly IFontService _fontService;
        private readonly ISvgReaderFactory _svgReaderFactory;

        public SourceImageParamsReader(IFontService fontService, ISvgReaderFactory svgReaderFactory)
        {
            _fontService = fontService;
            _svgReaderFactory = svgReaderFactory;
        }
        
        public SourceImageParams GetSourceImageParams(FileInfo file, int pageIndex)
        {
            // Opens for reading with read sharing, so others may read the file at the same time.
            using (var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                return GetSourceImageParams(fs, pageIndex);
        }

        public SourceImageParams GetSourceImageParams(Stream stream, int pageIndex)
        {
            // Page indices above zero are valid only for PDFs with enough pages; anything else,
            // including a non-PDF file, throws IndexOutOfRangeException.
            if (pageIndex > 0)
            {
                using (var r = ImageReader.Create(stream))
                {
                    if (r is PdfReader pdfReader && pdfReader.Frames.Count > pageIndex)
                        return Init(pdfReader.Frames[pageIndex], FileFormat.Pdf);

                    throw new System.IndexOutOfRangeException("Page index is out of range");
                }                    
            }
            else
            {
                // Checks the format first because SVG needs a dpi. Other formats are read through
                // CcImageReader, whose width, height and dpi are swapped for a 90-degree EXIF
                // orientation, so a 4000×3000 JPEG with orientation 6 reports 3000×4000.
                if (FileFormatConverter.ToModel(ImageReader.RecognizeFormat(stream)) == FileFormat.Svg) // Dpi is required for svg
                {
                    // A fixed 72 dpi gives SVG a resolution to report; the font registry is
                    // disposed after reading.
                    var dpi = 72;
                    using (var fontRegistry = _fontService.GetFontRegistry())
                    using (var reader = _svgReaderFactory.Create(stream, fontRegistry, dpi))
                        return Init(reader, FileFormat.Svg);
                }
                else
                    using (var reader = new CcImageReader(stream))
                        return Init(reader, FileFormatConverter.ToModel(reader.FileFormat));
            }
        }

        public static SourceImageParams GetSourceImageParams(IImageParams imageParams, FileFormat fileFormat)
        {
            return Init(imageParams, fileFormat);
        }

        private static SourceImageParams Init(IImageParams imageParams, FileFormat fileFormat)
        {
            // Copies six values; a PDF frame is passed here as its own IImageParams.
            return new SourceImageParams
            { 
                FileFormat = fileFormat,
                Width = imageParams.Width,
                Height = imageParams.Height,
                DpiX = imageParams.DpiX,
                DpiY = imageParams.DpiY,
                PixelFormat = imageParams.PixelFormat 
            };
        }
    }
}
