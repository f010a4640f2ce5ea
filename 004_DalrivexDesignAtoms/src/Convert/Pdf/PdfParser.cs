/*
 * Entry point for PDF templates and mockups. It checks that inputs are PDFs, then hands the work
 * to strategy objects chosen from the template's PdfBleedBoxMode. Image parsing, print area
 * extraction and template sizing each make that choice independently. A new parser or extractor is
 * created on every call, and the injected file cache is shared with each image parser.
 */
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs;
using System;
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class PdfParser : IPdfParser
    {
        private readonly IFileCache _fileCache;
        private readonly IPdfMockupParser _mockupParser;


        public PdfParser(IFileCache fileCache, IPdfMockupParser mockupParser)
        {
            _fileCache = fileCache;
            _mockupParser = mockupParser;
        }

        /// <summary>
        /// Adds exactly one background item per call, and nothing is cleared first. Calling it
        /// twice for one surface therefore leaves two items in the background container.
        /// </summary>
        public void FillSurfaceContainers(Surface surface, PdfReader reader, TemplateImage templateImage, SurfaceTemplate template)
        {
            if (templateImage.Format != FileFormat.Pdf)
            {
                throw new ArgumentException("templateImage had incorrect file format");
            }

            ParseImageTemplate(surface, reader, templateImage, template);
        }

        public PrintArea GetPrintArea(PdfReader reader, SurfaceTemplate template, RectangleF designBounds)
        {
            return CreatePrintAreaExtractor(template).GetPrintArea(reader, designBounds);
        }

        public MockupContainer ParseMockup(PdfReader reader, TemplateImage mockupImage)
        {
            if (mockupImage.Format != FileFormat.Pdf)
            {
                throw new ArgumentException("mockupImage had incorrect file format");
            }

            return _mockupParser.Parse(reader, mockupImage);
        }

        /// <summary>
        /// Opens its own reader over the stream and reads only the first frame. In Crop mode the
        /// size is the trim box, matching the cropped image parser; any other mode gives the full
        /// media box.
        /// </summary>
        public SizeF GetTemplateSize(Stream image, PdfBleedBoxMode bleedBoxMode)
        {
            using (var reader = new PdfReader(image))
            {
                var frame = reader.Frames[0];

                if (bleedBoxMode == PdfBleedBoxMode.Crop)
                {
                    return frame.TrimBox.Size;
                }

                return frame.MediaBox.Size;
            }
        }

        private void ParseImageTemplate(Surface surface, PdfReader reader, TemplateImage templateImage, SurfaceTemplate template)
        {
            var parser = CreateImageTemplateParser(template);
            var item = parser.Parse(templateImage, reader);
            surface.BgContainer.Items.Add(item);
        }

        /// <summary>
        /// Only Crop mode selects cropping; every other mode keeps the whole page.
        /// </summary>
        private IPdfImageTemplateParser CreateImageTemplateParser(SurfaceTemplate template)
        {
            if (template.PdfBleedBoxMode == PdfBleedBoxMode.Crop)
            {
                return new CropByBleedPdfImageTemplateParser(_fileCache);
            }

            return new DefaultPdfImageTemplateParser(_fileCache);
        }

        /// <summary>
        /// This tests for the enum's default value rather than Crop. The default mode gets
        /// bleed-derived margins, and every other mode gets the caller's design bounds with no
        /// margins.
        /// </summary>
        private IPdfPrintAreaExtractor CreatePrintAreaExtractor(SurfaceTemplate template)
        {
            if (template.PdfBleedBoxMode == default(PdfBleedBoxMode))
            {
                return new DefaultPdfPrintAreaExtractor();
            }

            return new IgnoreBleedPdfPrintAreaExtractor();
        }
    }
}
