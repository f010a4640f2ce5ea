using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Storage.FileCache;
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
    }
}
