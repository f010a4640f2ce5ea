using Dalrivex.GraphicsMill.AdvancedDrawing;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class ImagingLibraryTests
    {
        private static System.Drawing.Color Pixel(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToGdiplusColor();
        }

        [Fact]
        public void LinearAndRadialGradientsPaintFromTheirStops()
        {
            var stops = new[] { new ColorStop { Color = RgbColor.FromRgb(255, 0, 0), Position = 0 }, new ColorStop { Color = RgbColor.FromRgb(0, 0, 255), Position = 1 } };
            using (var bitmap = new Bitmap(100, 50, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var path = Path.CreateRectanglePath(new System.Drawing.RectangleF(0, 0, 100, 50)))
            {
                var graphics = bitmap.GetAdvancedGraphics();
                graphics.FillPath(new LinearGradientBrush { ColorStops = stops, StartPoint = new System.Drawing.PointF(10, 0), EndPoint = new System.Drawing.PointF(90, 0), StartExtend = true, EndExtend = true }, path);
                System.Drawing.Color left = Pixel(bitmap, 2, 25), middle = Pixel(bitmap, 50, 25), right = Pixel(bitmap, 97, 25);
                Assert.True(left.R > 240 && left.B < 15 && right.B > 240 && right.R < 15, left + " " + right);
                Assert.InRange(middle.R, 100, 155);

                graphics.FillPath(new RadialGradientBrush { ColorStops = stops, StartPoint = new System.Drawing.PointF(50, 25), EndPoint = new System.Drawing.PointF(50, 25), EndRadius = 20 }, path);
                System.Drawing.Color centre = Pixel(bitmap, 50, 25), ring = Pixel(bitmap, 50, 43), outside = Pixel(bitmap, 97, 25);
                Assert.True(centre.R > 230 && centre.B < 25, centre.ToString());
                Assert.True(ring.B > 180 && ring.R < 75, ring.ToString());
                Assert.Equal(right, outside);
            }
        }

        [Fact]
        public void ColourAdjustmentsChangeTheImageAsDocumented()
        {
            using (var bitmap = new Bitmap(40, 20, PixelFormat.Format24bppRgb, RgbColor.FromRgb(100, 100, 100)))
            {
                bitmap.ColorAdjustment.Brightness(50);
                Assert.Equal(System.Drawing.Color.FromArgb(150, 150, 150), Pixel(bitmap, 1, 1));
                bitmap.ColorAdjustment.ChannelBalance(new float[] { 30, 0, -30 }, new float[] { 1, 1, 1 });
                Assert.Equal(System.Drawing.Color.FromArgb(180, 150, 120), Pixel(bitmap, 1, 1));
                bitmap.ColorAdjustment.AdjustHsl(0.5f, 0, 0);
                Assert.Equal(System.Drawing.Color.FromArgb(120, 150, 180), Pixel(bitmap, 1, 1));

                using (var noisy = new Transforms.AddNoise(0.2f).Apply(bitmap))
                    Assert.NotEqual(Pixel(noisy, 1, 1), Pixel(noisy, 2, 1));

                using (var path = Path.CreateRectanglePath(new System.Drawing.RectangleF(0, 0, 20, 20)))
                    bitmap.GetAdvancedGraphics().FillPath(new SolidBrush(RgbColor.FromRgb(255, 0, 0)), path);
                using (var tiled = new Transforms.Texturize(2, 1, 0, 0, Transforms.FlipType.None, Transforms.FadeType.Linear, Transforms.InterpolationMode.NearestNeighbor).Apply(bitmap))
                {
                    Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), Pixel(tiled, 22, 10));
                    Assert.Equal(System.Drawing.Color.FromArgb(120, 150, 180), Pixel(tiled, 17, 10));
                }
            }
        }

        [Fact]
        public void CmykConvertsToRgbFromItsOwnChannels()
        {
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 255), new CmykColor(255, 0, 0, 0).ToGdiplusColor());
            Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 0), ((RgbColor)new CmykColor(0, 0, 0, 255)).ToGdiplusColor());
        }
    }
}
