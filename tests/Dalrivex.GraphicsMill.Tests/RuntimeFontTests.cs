using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class RuntimeFontTests
    {
        private const string Sample = "iiiWWW";

        /// <summary>The width of the sample drawn at 20 px in the installed family, through System.Drawing.</summary>
        private static float Installed(string family, bool bold = false)
        {
            using (var path = new GraphicsPath())
            {
                path.AddString(Sample, new System.Drawing.FontFamily(family), bold ? 1 : 0, 20, new System.Drawing.PointF(), System.Drawing.StringFormat.GenericTypographic);
                return path.GetBounds().Width;
            }
        }

        [Fact]
        public void FontsAddedAtRunTimeDrawInTheirOwnFamily()
        {
            using (var registry = new CustomFontRegistry())
            {
                // libgdiplus lists the added families in no set order, so the last listed is seldom the one just added.
                var fonts = new[] { ("DejaVuSans", "DejaVu Sans"), ("DejaVuSansMono", "DejaVu Sans Mono"), ("DejaVuSerif", "DejaVu Serif") };
                foreach (string suffix in new[] { "", "-Bold" })
                    foreach (var (name, family) in fonts)
                        registry.Add("/usr/share/fonts/truetype/dejavu/" + name + suffix + ".ttf");
                foreach (string suffix in new[] { "", "-Bold" })
                    foreach (var (name, family) in fonts)
                        Assert.Equal(Installed(family, suffix != ""), new PlainText(Sample, registry.CreateFont(name + suffix, 20, 72, 72)).GetBlackBox(registry, 72, 72).Width, 1);
                using (var bitmap = new Bitmap(1, 1, PixelFormat.Format24bppRgb))
                    Assert.Equal(Installed("DejaVu Sans"), new PlainText(Sample, bitmap.GetAdvancedGraphics().CreateFont("DejaVu Sans", "Regular", 20)).GetBlackBox(null, 72, 72).Width, 1);
            }
        }

        [Fact]
        public void FramesOfAFreshSvgOrPsdReaderGiveTheFirstFrame()
        {
            byte[] svg = Encoding.ASCII.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"30\" height=\"20\"><rect width=\"30\" height=\"20\" fill=\"red\"/></svg>");
            // An RGB PSD of 3 x 2 red pixels without layers: header, empty sections, raw planes.
            var psd = new MemoryStream();
            psd.Write(new byte[] { 56, 66, 80, 83, 0, 1, 0, 0, 0, 0, 0, 0, 0, 3, 0, 0, 0, 2, 0, 0, 0, 3, 0, 8, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, 0, 40);
            psd.Write(new byte[] { 255, 255, 255, 255, 255, 255, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, 0, 18);
            foreach (var (data, width) in new[] { (svg, 30), (psd.ToArray(), 3) })
                using (var reader = ImageReader.Create(new MemoryStream(data)))
                    Assert.Equal(width, reader.Frames[0].Width);
        }
    }
}
