using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class DrawingTests
    {
        private static readonly int White = System.Drawing.Color.White.ToArgb();

        private static int Argb(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToGdiplusColor().ToArgb();
        }

        [Fact]
        public void FilledRectanglePathChangesOnlyThePixelsInside()
        {
            using (Bitmap bitmap = new Bitmap(20, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            {
                var graphics = bitmap.GetAdvancedGraphics();
                using (Path path = Path.CreateRectanglePath(new RectangleF(5, 5, 10, 10)))
                {
                    graphics.FillPath(new SolidBrush(RgbColor.FromRgb(255, 0, 0)), path);
                }
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), Argb(bitmap, 10, 10));
                Assert.Equal(White, Argb(bitmap, 2, 2));
                Assert.Equal(White, Argb(bitmap, 17, 17));
            }
        }

        [Fact]
        public void DrawingABitmapOnAnotherChangesThePlacedPixelsOnly()
        {
            using (Bitmap bottom = new Bitmap(20, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (Bitmap top = new Bitmap(5, 5, PixelFormat.Format24bppRgb, RgbColor.FromRgb(0, 0, 255)))
            {
                bottom.Draw(top, 10, 10, Transforms.CombineMode.Copy);
                Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 255).ToArgb(), Argb(bottom, 12, 12));
                Assert.Equal(White, Argb(bottom, 5, 5));
            }
        }

        [Fact]
        public void BentRoundTextRisesInTheMiddle()
        {
            using (Bitmap bitmap = new Bitmap(10, 10, PixelFormat.Format24bppRgb))
            {
                Font font = bitmap.GetAdvancedGraphics().CreateFont("DejaVu Sans", 20);
                var straight = new AdvancedDrawing.Art.RoundText("HHHHHHHH", font, new PointF(100, 100), 0f);
                var bent = new AdvancedDrawing.Art.RoundText("HHHHHHHH", font, new PointF(100, 100), 0.4f);
                RectangleF flat = straight.GetBlackBox(null, 72, 72), arc = bent.GetBlackBox(null, 72, 72);
                Assert.True(arc.Height > flat.Height + 5, arc + " " + flat);
                Assert.True(arc.Top < flat.Top + 1 && arc.Bottom > flat.Bottom + 5, arc + " " + flat);
            }
        }

        [Fact]
        public void CustomRegistryAddsAFontFileOnceByItsPostscriptName()
        {
            using (var registry = new CustomFontRegistry())
            using (var stream = System.IO.File.OpenRead("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"))
            {
                var added = registry.Add(stream);
                Assert.Equal("DejaVuSans", added[0].PostscriptName);
                Assert.Equal(FontAddStatus.Added, added[0].Status);
                Assert.Contains("DejaVu Sans", registry.Families);
                Assert.Equal(FontAddStatus.AlreadyExists, registry.Add("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf")[0].Status);
            }
        }

        [Fact]
        public void SmartFrameScalesTheContentIntoItsRectangle()
        {
            using (Bitmap bitmap = new Bitmap(20, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (Bitmap content = new Bitmap(2, 2, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 0, 0)))
            {
                bitmap.GetAdvancedGraphics().RenderSmartFrame(null, null, null, null, null, new System.Drawing.Rectangle(5, 5, 10, 10),
                    new System.Drawing.Size(2, 2), null, content, Transforms.InterpolationMode.NearestNeighbor);
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), Argb(bitmap, 10, 10));
                Assert.Equal(White, Argb(bitmap, 2, 2));
                Assert.Equal(White, Argb(bitmap, 17, 17));
            }
        }

        [Fact]
        public void OpacityMixesTheFillWithThePixelsBeneath()
        {
            using (Bitmap bitmap = new Bitmap(4, 4, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            {
                var graphics = bitmap.GetAdvancedGraphics();
                graphics.Opacity = 0.5f;
                graphics.FillRectangle(new SolidBrush(RgbColor.FromRgb(0, 0, 0)), 0, 0, 4, 4);
                Assert.InRange(bitmap.GetPixel(2, 2).ToGdiplusColor().R, 126, 129);
            }
        }

        [Fact]
        public void GdiPlusDrawerDrawsOnTheImagePassingThrough()
        {
            using (var generator = new ImageGenerator(8, 8, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var drawer = new GdiPlusGraphicsDrawer())
            using (var result = new Bitmap())
            {
                drawer.Draw += (sender, e) => e.Graphics.FillRectangle(System.Drawing.Brushes.Black, 0, 0, 4, 8);
                Pipeline.Run(generator + drawer + result);
                Assert.Equal(System.Drawing.Color.Black.ToArgb(), Argb(result, 1, 1));
                Assert.Equal(White, Argb(result, 6, 1));
            }
        }

        [Fact]
        public void TextDrawsInsideItsLineAndNotOutside()
        {
            using (Bitmap bitmap = new Bitmap(200, 60, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            {
                var graphics = bitmap.GetAdvancedGraphics();
                Font font = graphics.CreateFont("DejaVu Sans", 20);
                graphics.DrawText(new PlainText("HHHH", font, new SolidBrush(RgbColor.FromRgb(0, 0, 0)), new PointF(10, 40)));
                int dark = 0;
                for (int y = 20; y < 40; y++)
                    for (int x = 10; x < 100; x++)
                        if (Argb(bitmap, x, y) != White)
                            dark++;
                Assert.True(dark > 50, dark.ToString());
                for (int x = 0; x < 200; x++)
                    Assert.Equal(White, Argb(bitmap, x, 55));
            }
        }
    
        [Fact]
        public void MarkupDrawsItsTextALineForEachParagraph()
        {
            Font font = FontRegistry.Installed.CreateFont("DejaVuSans", 20, 72, 72);
            RectangleF markup = new PlainText("<p><span>Hi</span></p><p>Hi</p>", font).GetBlackBox(null, 72, 72);
            RectangleF plain = new PlainText("Hi", font).GetBlackBox(null, 72, 72);
            Assert.Equal((plain.Width, true), (markup.Width, markup.Height > plain.Height * 2));
        }

        [Fact]
        public void ContainerDrawingIsReplayedAtTheOffset()
        {
            using (Bitmap bitmap = new Bitmap(20, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (GraphicsContainer container = new GraphicsContainer(10, 10, 72, 72))
            {
                using (Path path = Path.CreateRectanglePath(new RectangleF(0, 0, 4, 4)))
                {
                    container.GetGraphics().FillPath(new SolidBrush(RgbColor.FromRgb(0, 0, 255)), path);
                }
                bitmap.GetAdvancedGraphics().DrawContainer(container, 10, 10);
                Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 255).ToArgb(), Argb(bitmap, 12, 12));
                Assert.Equal(White, Argb(bitmap, 2, 2));
            }
        }

        [Fact]
        public void ContainerDisposedHandlerCanStillReadTheContainer()
        {
            GraphicsContainer container = new GraphicsContainer(10, 10, 96, 72);
            float dpiX = 0;
            container.Disposed += (sender, e) => dpiX = ((GraphicsContainer)sender).DpiX;
            container.Dispose();
            Assert.Equal(96f, dpiX);
        }
    
        [Fact]
        public void IntersectKeepsTheSharedArea()
        {
            using (Path a = Path.CreateRectanglePath(new RectangleF(0, 0, 10, 10)))
            using (Path b = Path.CreateRectanglePath(new RectangleF(5, 2, 10, 4)))
            using (Path shared = Path.Intersect(a, b))
            {
                Assert.Equal(new RectangleF(5, 2, 5, 4), shared.GetBounds());
            }
        }

        [Fact]
        public void GdiPlusGraphicsDrawingLandsInTheBitmap()
        {
            using (Bitmap bitmap = new Bitmap(20, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            {
                using (System.Drawing.Graphics graphics = bitmap.GetGdiPlusGraphics())
                    graphics.FillRectangle(System.Drawing.Brushes.Red, 5, 5, 10, 10);
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), Argb(bitmap, 10, 10));
                Assert.Equal(White, Argb(bitmap, 2, 2));
            }
        }

        [Fact]
        public void CustomRegistryRefusesAFileThatIsNoFont()
        {
            using (var registry = new CustomFontRegistry())
            {
                Assert.Throws<FontException>(() => registry.Add(new System.IO.MemoryStream(new byte[64])));
            }
        }
    }
}
