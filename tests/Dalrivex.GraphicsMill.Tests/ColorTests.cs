using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class ColorTests
    {
        [Fact]
        public void ScaleAlphaScalesOnlyTheAlphaOfACopy()
        {
            RgbColor color = new RgbColor(200, 100, 50, 200);

            System.Drawing.Color scaled = color.ScaleAlpha(0.5f).ToGdiplusColor();

            Assert.Equal(System.Drawing.Color.FromArgb(100, 200, 100, 50).ToArgb(), scaled.ToArgb());
            Assert.Equal(200, color.ToGdiplusColor().A);
        }

        [Fact]
        public void ColourOfAnotherSpaceIsConvertedByTheConstructor()
        {
            GrayscaleColor gray = new GrayscaleColor(new RgbColor(255, 255, 255));

            Assert.Equal(255, gray.L);
            Assert.Equal(255, gray.Alpha);
        }

        [Fact]
        public void GrayColourIsNotEqualToAColourOfAnotherTypeOrToNull()
        {
            GrayScaleColor gray = Color.FromGrayScale(128);

            Assert.False(gray.Equals(new RgbColor(128, 128, 128)));
            Assert.False(gray.Equals(null));
        }

        [Fact]
        public void ItemArrayHoldsTheAddedValues()
        {
            ExifDictionary exif = new ExifDictionary();
            exif.Add(ExifDictionary.Compression, 6);
            exif.Add(ExifDictionary.Exposure, new object[] { 1, 2 });

            Assert.Equal(new object[] { 6 }, exif.GetItemArray(ExifDictionary.Compression));
            Assert.Equal(new object[] { 1, 2 }, new ExifDictionary(exif).GetItemArray(ExifDictionary.Exposure));
        }
    }
}
