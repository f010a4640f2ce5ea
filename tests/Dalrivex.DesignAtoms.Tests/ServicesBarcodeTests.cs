using System.IO;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesBarcodeTests
    {
        [Fact]
        public void QrCodeImageDecodesBackToItsContent()
        {
            const string content = "https://example.test/card?id=42";
            using (var bitmap = new BarcodeGenerator().CreateBarcodeImage(content, ZXing.BarcodeFormat.QR_CODE, 150f, 144))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, new PngSettings());
                stream.Position = 0;
                using (var image = new System.Drawing.Bitmap(stream))
                {
                    var result = new ZXing.BarcodeReader().Decode(image);
                    Assert.Equal(content, result?.Text);
                    Assert.Equal(300, image.Width);
                }
            }
        }
    }
}
