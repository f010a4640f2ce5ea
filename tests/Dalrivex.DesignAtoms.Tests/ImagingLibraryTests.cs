using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ImagingLibraryTests
    {
        private static Product ProductOf(BaseItem item)
        {
            var container = new SurfaceContainer { Name = Const.MainContainerName };
            container.Items.Add(item);
            var surface = new Surface(200, 100);
            surface.Containers.Add(container);
            surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 200, 100)));
            var product = new Product();
            product.Surfaces.Add(surface);
            return product;
        }

        [Fact]
        public void HiResOutputDrawsTextInAFontOfTheFontFolder()
        {
            using (var core = new CoreContainer())
            using (var png = new MemoryStream())
            {
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(core.Settings["FontDirectory"], "DejaVuSans.ttf"));
                var config = new RenderingConfig { DefaultHiResOutputRendering = new RenderingConfig.HiResOutputRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Png, Dpi = 72 } };

                core.Resolve<IProductRenderer>().RenderHiRes(png, ProductOf(new PlainTextItem("Hello", new PointF(100, 80), "DejaVuSans", 20)), config).Wait();

                png.Position = 0;
                using (var image = new Bitmap(png))
                {
                    var dark = 0;
                    for (var x = 0; x < image.Width; x++)
                        for (var y = 0; y < image.Height; y++)
                            dark += image.GetPixel(x, y).GetBrightness() < 0.5f ? 1 : 0;
                    Assert.True(dark > 100, dark.ToString());
                }
            }
        }

        [Fact]
        public void PlaceholderProofShowsItsContentInsideItsShapeOnly()
        {
            using (var core = new CoreContainer())
            using (var red = new Bitmap(20, 10))
            using (var source = new MemoryStream())
            using (var proof = new MemoryStream())
            {
                using (var g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                red.Save(source, System.Drawing.Imaging.ImageFormat.Png);
                source.Position = 0;
                var content = new ImageItem(core.Resolve<IFileCache>().AddFile("png", source, true), new PointF(0, 0), 200, 100);
                var product = ProductOf(new PlaceholderItem(content, new RectangleF(50, 25, 100, 50)));
                var config = new RenderingConfig { DefaultProofRendering = new RenderingConfig.ProofImageRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Png } };

                core.Resolve<IProductRenderer>().RenderProof(proof, product.Surfaces[0], config, new Size(200, 100)).Wait();

                proof.Position = 0;
                using (var image = new Bitmap(proof))
                {
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(100, 50).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), image.GetPixel(20, 50).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), image.GetPixel(100, 10).ToArgb());
                }
            }
        }

        [Fact]
        public void JpegWithExifOrientationIsTurnedUprightAndKeepsItsExifWhenSaved()
        {
            byte[] jpeg;
            using (var image = new Bitmap(40, 20))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Red, 0, 0, 10, 20);
                }
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // A big-endian EXIF block whose Orientation is 6 (turn a quarter clockwise), after the start marker.
            byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 1, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0 };
            var data = jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray();

            using (var reader = new CcImageReader(new MemoryStream(data)))
            using (var upright = new GraphicsMill.Bitmap())
            {
                Assert.Equal(new Size(20, 40), new Size(reader.Width, reader.Height));
                var pipeline = reader.GetPipeline();
                pipeline.Add(upright);
                pipeline.Run();
                Assert.Equal(new Size(20, 40), new Size(upright.Width, upright.Height));
                Assert.True(upright.GetPixel(10, 3).ToGdiplusColor().G < 60 && upright.GetPixel(10, 36).ToGdiplusColor().G > 200);
            }
            using (var reader = ImageReader.Create(new MemoryStream(data)))
            using (var saved = new MemoryStream())
            {
                using (var writer = ImageWriter.Create(saved, new JpegSettings { Quality = 90, Exif = reader.Exif }))
                    GraphicsMill.Pipeline.Run(reader + writer);
                saved.Position = 0;
                using (var again = ImageReader.Create(saved))
                    Assert.Equal("6", again.Exif.GetItemArray(ExifDictionary.Orientation)[0].ToString());
            }
        }
    }
}
