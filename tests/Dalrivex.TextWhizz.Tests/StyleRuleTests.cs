using System;
using Dalrivex.GraphicsMill;
using Xunit;

namespace Dalrivex.TextWhizz.Tests
{
    [Collection("TextViewer")]
    public class StyleRuleTests
    {
        private static System.Drawing.RectangleF RenderAt(string alignment)
        {
            using (var bitmap = new Bitmap(300, 60, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var viewer = new TextViewer(72f))
            {
                viewer.SetDefaultStyles("<p><span style=\"font-name:DejaVuSans;font-size:14pt;color:0;\">1</span></p>");
                viewer.Render("<p style=\"alignment:" + alignment + ";\"><span>Aligned words</span></p>", new System.Drawing.PointF(150, 40), bitmap.GetAdvancedGraphics(), new Color[] { RgbColor.FromRgb(0, 0, 0) }, TextOrientation.Horizontal);
                return viewer.Bounds;
            }
        }

        [Fact]
        public void AlignmentPlacesTheLineAboutThePoint()
        {
            System.Drawing.RectangleF left = RenderAt("left"), center = RenderAt("center"), right = RenderAt("right");

            Assert.InRange(left.Left, 149f, 152f);
            Assert.InRange(center.Left + center.Width / 2, 147f, 153f);
            Assert.InRange(right.Right, 147f, 151f);
            Assert.Equal(left.Width, right.Width, 1);
        }

        [Fact]
        public void InstalledFontDrawsAfterAnotherViewerAddedTheSameFont()
        {
            using (var other = new TextViewer(72f))
            using (var stream = System.IO.File.OpenRead("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"))
                other.AddFont(stream);

            Assert.True(RenderAt("left").Width > 50);
        }

        [Fact]
        public void StylesTheDrawingCannotHonourAreRefused()
        {
            Assert.Throws<NotSupportedException>(() => RenderAt("justify"));
            using (var bitmap = new Bitmap(50, 50, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var viewer = new TextViewer(72f))
            {
                viewer.SetDefaultStyles("<p><span style=\"font-name:DejaVuSans;font-size:14pt;\">1</span></p>");
                Assert.Throws<NotSupportedException>(() => viewer.Render("<p><span style=\"bold:true\">x</span></p>", new System.Drawing.PointF(0, 20), bitmap.GetAdvancedGraphics(), new Color[] { RgbColor.FromRgb(0, 0, 0) }, TextOrientation.Horizontal));
            }
        }
    }
}
