using Dalrivex.GraphicsMill;
using Xunit;

namespace Dalrivex.TextWhizz.Tests
{
    [Collection("TextViewer")]
    public class FontStyleTests
    {
        private static int Ink(string fontName, out float width)
        {
            using (var bitmap = new Bitmap(300, 60, PixelFormat.Format24bppRgb, RgbColor.FromRgb(255, 255, 255)))
            using (var viewer = new TextViewer(72f))
            {
                viewer.SetDefaultStyles("<p style=\"alignment:left;\"><span style=\"font-name:" + fontName + ";font-size:20pt;color:0;\">1</span></p>");
                viewer.Render("<p><span>Styled words</span></p>", new System.Drawing.PointF(10, 40), bitmap.GetAdvancedGraphics(), new Color[] { RgbColor.FromRgb(0, 0, 0) }, TextOrientation.Horizontal);
                width = viewer.Bounds.Width;
                int ink = 0;
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (bitmap.GetPixel(x, y).ToGdiplusColor().GetBrightness() < 0.5f)
                            ink++;
                return ink;
            }
        }

        [Fact]
        public void BoldPostscriptNameDrawsBold()
        {
            int regular = Ink("DejaVuSans", out float regularWidth), bold = Ink("DejaVuSans-Bold", out float boldWidth);

            Assert.True(bold > regular * 1.3, regular + " " + bold);
            Assert.True(boldWidth > regularWidth + 5, regularWidth + " " + boldWidth);
        }
    }
}
