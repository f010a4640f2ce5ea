/*
 * Builds a background image item from a PDF template cropped to the trim box of its first frame. A
 * cropping step writes the trim-box region to a new stream. That stream is stored in the file
 * cache, and the item's size comes from the trim box converted with the reader's DPI. The template
 * image's own stream is only disposed, never read.
 */
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Drawing;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.Codecs;
using PointF = System.Drawing.PointF;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class CropByBleedPdfImageTemplateParser : IPdfImageTemplateParser
    {
        private readonly IFileCache _fileCache;

        public CropByBleedPdfImageTemplateParser(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public ImageItem Parse(TemplateImage image, PdfReader imageReader)
        {
            using (var reader = new CcImageReader(imageReader))
            using (image.Stream)
            {

                // Only frame 0 is used, so the reader must expose at least one frame.
                var trimBox = imageReader.Frames[0].TrimBox;

                using (var cropFile = new CropPdfImage())
                using (Stream stream = cropFile.Run(imageReader, 0, trimBox))
                {
                    // Width and height come from the trim box, not the full page. The conversion
                    // uses the horizontal and vertical DPI separately. Convert.ToInt32 then rounds
                    // to the nearest integer, with halves going to the even neighbour.
                    int width = System.Convert.ToInt32(Model.Math.Utils.ConvertPixelsToPoints(reader.DpiX, trimBox.Width));
                    int height = System.Convert.ToInt32(Model.Math.Utils.ConvertPixelsToPoints(reader.DpiY, trimBox.Height));

                    // The cropped stream is handed to the cache while still open. The item is
                    // placed at the origin, and its displayed size equals its source size.
                    return new ImageItem(new ImageItem.ImageSource(_fileCache.AddFile("pdf", stream, true), width, height, true, 0), new PointF(0f, 0f), width,
                        height);
                }
            }
        }
    }
}
