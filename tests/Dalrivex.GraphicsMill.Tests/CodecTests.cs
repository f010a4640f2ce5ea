using System.IO;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Xunit;
using GdiBitmap = System.Drawing.Bitmap;
using GdiColor = System.Drawing.Color;
using GdiFormat = System.Drawing.Imaging.ImageFormat;

namespace Dalrivex.GraphicsMill.Tests
{
    public class CodecTests
    {
        /// <summary>Encodes a 3 x 2 picture (red left column, the rest blue) with System.Drawing.</summary>
        internal static MemoryStream MakeImage(GdiFormat format)
        {
            using (GdiBitmap image = new GdiBitmap(3, 2, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 2; y++)
                    for (int x = 0; x < 3; x++)
                        image.SetPixel(x, y, x == 0 ? GdiColor.FromArgb(255, 0, 0) : GdiColor.FromArgb(0, 0, 255));
                MemoryStream stream = new MemoryStream();
                image.Save(stream, format);
                stream.Position = 0;
                return stream;
            }
        }

        [Fact]
        public void PngLoadsWithSizeFormatAndPixels()
        {
            using (Bitmap bitmap = new Bitmap(MakeImage(GdiFormat.Png)))
            {
                Assert.Equal(3, bitmap.Width);
                Assert.Equal(2, bitmap.Height);
                Assert.True(bitmap.PixelFormat.IsRgb && !bitmap.PixelFormat.IsIndexed);
                Assert.Equal(GdiColor.FromArgb(255, 0, 0).ToArgb(), bitmap.GetPixel(0, 1).ToGdiplusColor().ToArgb());
                Assert.Equal(GdiColor.FromArgb(0, 0, 255).ToArgb(), bitmap.GetPixel(2, 0).ToGdiplusColor().ToArgb());
            }
        }

        [Fact]
        public void JpegLoadsAsRgbWithCloseValues()
        {
            using (Bitmap bitmap = new Bitmap(MakeImage(GdiFormat.Jpeg)))
            {
                Assert.Equal(3, bitmap.Width);
                Assert.Equal(2, bitmap.Height);
                Assert.Equal(PixelFormat.Format24bppRgb, bitmap.PixelFormat);
                System.Drawing.Color blue = bitmap.GetPixel(2, 1).ToGdiplusColor();
                Assert.True(blue.B > 150 && blue.R < 100, blue.ToString());
            }
        }

        [Fact]
        public void SavedPngLoadsBackEqual()
        {
            using (Bitmap bitmap = new Bitmap(4, 3, PixelFormat.Format32bppArgb, RgbColor.FromArgb(128, 10, 200, 30)))
            {
                bitmap.SetPixel(1, 2, RgbColor.FromArgb(255, 250, 0, 5));
                MemoryStream stream = new MemoryStream();
                bitmap.Save(stream, new PngSettings());
                stream.Position = 0;
                using (Bitmap loaded = new Bitmap(stream))
                {
                    Assert.Equal(PixelFormat.Format32bppArgb, loaded.PixelFormat);
                    for (int y = 0; y < 3; y++)
                        for (int x = 0; x < 4; x++)
                            Assert.Equal(bitmap.GetPixel(x, y).ToGdiplusColor(), loaded.GetPixel(x, y).ToGdiplusColor());
                }
            }
        }

        [Fact]
        public void ReaderConverterWriterPipelineRuns()
        {
            MemoryStream output = new MemoryStream();
            using (ImageReader reader = ImageReader.Create(MakeImage(GdiFormat.Png)))
            using (ColorConverter converter = new ColorConverter(PixelFormat.Format8bppGrayscale))
            using (ImageWriter writer = new PngWriter(output))
            {
                Pipeline.Run(reader + converter + writer);
            }
            output.Position = 0;
            using (Bitmap result = new Bitmap(output))
            {
                System.Drawing.Color c = result.GetPixel(0, 0).ToGdiplusColor();
                Assert.Equal(3, result.Width);
                Assert.True(c.R == c.G && c.G == c.B && c.R == 76, c.ToString());
            }
        }

        [Fact]
        public void MissingFileFailsWithMediaProviderException()
        {
            Assert.Throws<MediaProviderException>(() => new Bitmap(Path.Combine(Path.GetTempPath(), "no-such-image-7f3a.png")));
        }

        [Fact]
        public void UnknownFormatFailsWithMediaUnsupportedException()
        {
            Assert.Throws<MediaUnsupportedException>(() => ImageReader.Create(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
        }
    }
}
