/*
 * Cuts a rectangle out of one page of an open PDF and writes it as a new single-page PDF into a
 * memory stream. The stream is returned rewound to the start. Dispose holds nothing to release.
 */
using System;
using System.Drawing;
using System.IO;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;

namespace Dalrivex.DesignAtoms.Drawing
{
    public class CropPdfImage : IDisposable
    {
        public Stream Run(PdfReader pdfReader, int pdfPageNumber, RectangleF cropRectangle)
        {
            var pdfFrame = pdfReader.Frames[pdfPageNumber];
            // When the art box lies inside the media box on any side, the art box replaces the
            // requested crop rectangle.
            if (pdfFrame.ArtBox.X > pdfFrame.MediaBox.X ||
                pdfFrame.ArtBox.Y > pdfFrame.MediaBox.Y ||
                pdfFrame.ArtBox.Width < pdfFrame.MediaBox.Width ||
                pdfFrame.ArtBox.Height < pdfFrame.MediaBox.Height)
            {
                cropRectangle = pdfFrame.ArtBox;
            }

            // Converts units at 72 per inch to the frame's resolution: at DpiX 300 the factor is
            // about 4.17, so a width of 72 becomes 300.
            var factor = pdfFrame.DpiX / 72f;
            cropRectangle = new RectangleF(cropRectangle.X * factor, cropRectangle.Y * factor, cropRectangle.Width * factor, cropRectangle.Height * factor);

            var outStream = new MemoryStream();

            using (var pdfWriter = new PdfWriter(outStream))
            {
                pdfWriter.AddPage(cropRectangle.Width, cropRectangle.Height, pdfFrame.DpiX, pdfFrame.DpiY);
                using (var container = pdfFrame.GetContent())
                using (var graphics = pdfWriter.GetGraphics())
                {
                    // Drawing at the negated crop origin moves the region's top-left corner to (0,
                    // 0), so the region fills the new page.
                    graphics.DrawContainer(container, -cropRectangle.X, -cropRectangle.Y);
                }
            }

            // The caller owns the returned stream and reads it from the start.
            outStream.Position = 0;
            return outStream;
        }

        public void Dispose()
        {
        }
    }
}
