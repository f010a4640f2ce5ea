using System;
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class RenderProductTests
    {
        private static readonly int Red = unchecked((int)0xFFFF0000);

        private static Product MakeProduct(string fontPostScriptName)
        {
            var container = new SurfaceContainer { Name = Const.MainContainerName };
            container.Items.Add(new RectangleItem(20, 10, 60, 40) { Name = "box", FillColor = new RgbColor(255, 0, 0), BorderWidth = 0 });
            container.Items.Add(new PlainTextItem("Hello", new PointF(100, 80), fontPostScriptName, 20) { Name = "title" });
            var surface = new Surface(200, 100);
            surface.Containers.Add(container);
            surface.PrintAreas.Add(new PrintArea(new RectangleF(0, 0, 200, 100)));
            var product = new Product();
            product.Surfaces.Add(surface);
            return product;
        }

        private static RenderingConfig PngProof()
        {
            return new RenderingConfig { DefaultProofRendering = new RenderingConfig.ProofImageRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Png } };
        }

        private static CoreContainer WithDejaVu()
        {
            var core = new CoreContainer();
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(core.Settings["FontDirectory"], "DejaVuSans.ttf"));
            return core;
        }

        private static int DarkPixels(Bitmap image, Rectangle area)
        {
            var count = 0;
            for (var x = area.Left; x < area.Right; x++)
                for (var y = area.Top; y < area.Bottom; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f)
                        count++;
            return count;
        }

        [Fact]
        public void ProofShowsTheRectangleInItsBoundsAndTheText()
        {
            using (var core = WithDejaVu())
            using (var stream = new MemoryStream())
            {
                var renderer = core.Resolve<IProductRenderer>();

                renderer.RenderProof(stream, MakeProduct("DejaVuSans").Surfaces[0], PngProof(), new Size(400, 400)).Wait();

                stream.Position = 0;
                using (var image = new Bitmap(stream))
                {
                    Assert.Equal(new Size(400, 200), image.Size);
                    Assert.Equal(Red, image.GetPixel(45, 25).ToArgb());
                    Assert.Equal(Red, image.GetPixel(155, 95).ToArgb());
                    Assert.NotEqual(Red, image.GetPixel(165, 60).ToArgb());
                    Assert.True(DarkPixels(image, new Rectangle(195, 120, 120, 45)) > 100);
                    Assert.Equal(0, DarkPixels(image, new Rectangle(320, 0, 80, 100)));
                }
            }
        }

        [Fact]
        public void HiResBitmapOfAPrintAreaHoldsItsPixels()
        {
            using (var core = WithDejaVu())
            {
                var renderer = core.Resolve<IProductRenderer>();
                var hiRes = new RenderingConfig { DefaultHiResOutputRendering = new RenderingConfig.HiResOutputRendering { FileFormat = GraphicsMill.Codecs.FileFormat.Png, ColorSpace = GraphicsMill.ColorSpace.Rgb, Dpi = 72 } };

                using (var bitmap = renderer.RenderHiResBitmap(MakeProduct("DejaVuSans").Surfaces[0].PrintAreas[0], hiRes).Result)
                {
                    Assert.Equal(200, bitmap.Width);
                    Assert.Equal(100, bitmap.Height);
                }
            }
        }

        [Fact]
        public void ThumbnailIsSmallerInProportion()
        {
            using (var core = WithDejaVu())
            {
                var renderer = (ProductRenderer)core.Resolve<IProductRenderer>();

                var path = renderer.RenderThumbnail(MakeProduct("DejaVuSans"), PngProof(), 0, new Size(100, 50)).Result;

                using (var image = new Bitmap(path))
                {
                    Assert.Equal(new Size(100, 50), image.Size);
                    Assert.Equal(Red, image.GetPixel(25, 15).ToArgb());
                }
                File.Delete(path);
            }
        }
    
        [Fact]
        public void APolylineWithoutPointsAndAShapeWithoutFillAreRendered()
        {
            using (var core = WithDejaVu())
            using (var stream = new MemoryStream())
            {
                var surface = MakeProduct("DejaVuSans").Surfaces[0];
                surface.Containers[0].Items.Add(new PolylineItem());
                surface.Containers[0].Items.Add(new RectangleItem(120, 10, 60, 40) { FillColor = null });

                core.Resolve<IProductRenderer>().RenderProof(stream, surface, PngProof(), new Size(400, 400)).Wait();

                stream.Position = 0;
                using (var image = new Bitmap(stream))
                    Assert.Equal(Red, image.GetPixel(45, 25).ToArgb());
            }
        }

        [Fact]
        public void AHorizontalPolylineIsDrawn()
        {
            using (var core = WithDejaVu())
            using (var stream = new MemoryStream())
            {
                var surface = MakeProduct("DejaVuSans").Surfaces[0];
                surface.Containers[0].Items.Add(new PolylineItem { SourcePoints = new[] { new PointF(100, 20), new PointF(190, 20) }, Width = 4 });

                core.Resolve<IProductRenderer>().RenderProof(stream, surface, PngProof(), new Size(400, 400)).Wait();

                stream.Position = 0;
                using (var image = new Bitmap(stream))
                    Assert.True(DarkPixels(image, new Rectangle(200, 30, 180, 20)) > 100);
            }
        }

        [Fact]
        public void AFontNotInstalledIsReportedAsMissing()
        {
            using (var core = WithDejaVu())
            {
                var renderer = core.Resolve<IProductRenderer>();

                var error = Assert.Throws<AggregateException>(() => renderer.RenderProof(new MemoryStream(), MakeProduct("NoSuchFont-Regular").Surfaces[0], PngProof()).Wait());

                var missing = Assert.IsType<MissingFontException>(error.InnerException);
                Assert.Contains("NoSuchFont-Regular", missing.MissingFonts);
            }
        }
    }
}
