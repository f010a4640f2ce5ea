/*
 * Builds a background image item from the whole PDF template without cropping. The template's own
 * stream is stored in the file cache. The item's size is the reader's full width and height,
 * converted with its DPI.
 */
using System;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class DefaultPdfImageTemplateParser:IPdfImageTemplateParser
    {
        private readonly IFileCache _fileCache;

        public DefaultPdfImageTemplateParser(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public ImageItem Parse(TemplateImage image, PdfReader imageReader)
        {
            using (var reader = new CcImageReader(imageReader))
            using (var stream = image.Stream)
            {
                // Unlike the crop variant, this uses the reader's full dimensions, so any bleed
                // area is part of the image.
                int width = System.Convert.ToInt32(Model.Math.Utils.ConvertPixelsToPoints(reader.DpiX, reader.Width));
                int height = System.Convert.ToInt32(Model.Math.Utils.ConvertPixelsToPoints(reader.DpiY, reader.Height));

                // AddFile runs inside the using block, before the stream is disposed. Moving the
                // call after the block would pass a closed stream.
                return new ImageItem(new ImageItem.ImageSource(_fileCache.AddFile("pdf", stream, true), width, height, true, 0), new System.Drawing.PointF(0,0), width, height);
            }
        }
    }
}
