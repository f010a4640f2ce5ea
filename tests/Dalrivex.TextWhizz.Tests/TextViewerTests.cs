using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill;
using Xunit;

namespace Dalrivex.TextWhizz.Tests
{
    [Collection("TextViewer")]
    public class TextViewerTests
    {
        [Fact]
        public void BoundedTextIsDrawnInsideItsFrameOnly()
        {
            int white = System.Drawing.Color.White.ToArgb();
            using (var bitmap = new Bitmap(200, 120, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var viewer = new TextViewer(72f))
            using (var frame = new GraphicsPath())
            {
                string font;
                using (var stream = System.IO.File.OpenRead("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"))
                    font = viewer.AddFont(stream);
                viewer.SetDefaultStyles("<p style=\"alignment:left;\"><span style=\"font-name:" + font.ToLowerInvariant() + ";font-size:14pt;color:0;\">1</span></p>");
                frame.AddRectangle(new System.Drawing.RectangleF(40, 30, 100, 50));
                var frames = new List<ShapeTextFrame> { new ShapeTextFrame { Path = frame, copyFittingMode = CopyFittingMode.Clip } };

                viewer.RenderShapeText("<p><span>Some words wrapped over several lines that do not all fit</span></p>", frames, null, bitmap.GetAdvancedGraphics(), new Color[] { RgbColor.FromRgb(0, 0, 0) });

                int inside = 0, outside = 0;
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        if (bitmap.GetPixel(x, y).ToGdiplusColor().ToArgb() == white)
                            continue;
                        if (x >= 39 && x <= 141 && y >= 29 && y <= 81)
                            inside++;
                        else
                            outside++;
                    }
                Assert.True(inside > 50, "inked pixels in the frame: " + inside);
                Assert.Equal(0, outside);
                Assert.True(viewer.Bounds.Top >= 30 && viewer.Bounds.Bottom <= 80 && viewer.Bounds.Height > 30, viewer.Bounds.ToString());
            }
        }
    }
}
