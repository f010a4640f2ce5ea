using System.ComponentModel;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void WithoutAKeyTheLicenceCheckRefuses()
        {
            using (Bitmap bitmap = new Bitmap(1, 1, PixelFormat.Format24bppRgb))
            {
                Assert.Throws<LicenseException>(() => bitmap._ValidateLicenseKey());
            }
        }
    }
}
