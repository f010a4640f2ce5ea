using System.Globalization;
using System.Threading;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class CanvasTextUtilsTests
    {
        [Fact]
        public void PlainTextOfMarkupKeepsItsLastCharacterAndSpaces()
        {
            Assert.Equal("ab", TextUtils.ConvertXmlToPlain("<span>ab</span>"));
            Assert.Equal("a\nb", TextUtils.ConvertXmlToPlain("<p>a</p><p>b</p>"));
            Assert.False(TextUtils.IsEmpty("<span>a</span>"));
            Assert.Equal("<p><span>a</span> <span>b</span></p>", TextUtils.ProcessXmlTexts("<p><span>a</span> <span>b</span></p>", node => { }));
        }

        [Fact]
        public void FontSizesAreReadWithADotUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("<p><span style=\"font-size:21pt;\">a</span></p>",
                    TextUtils.ScaleTextFontSize("<p><span style=\"font-size:10.5pt\">a</span></p>", 2, null, null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NumericCharacterReferencesOfAnyLengthBecomeTheirCharacters()
        {
            Assert.Equal("\u00a9 2024 \u20ac", XmlUtils.XmlUnescape("&#169; 2024 &#x20AC;"));
            Assert.Equal("\u00a9 A & B", TextUtils.ConvertXmlToPlain("<p>&#169; A & B</p>"));
        }
    }
}
