using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class TextXmlTests
    {
        [Fact]
        public void NumericCharacterReferencesOfAnyLengthBecomeTheirCharacters()
        {
            Assert.Equal("\u00a9 2024 \u20ac", XmlUtils.XmlUnescape("&#169; 2024 &#x20AC;"));
            Assert.Equal("\u00a9 A & B", TextUtils.ConvertXmlToPlain("<p>&#169; A & B</p>"));
        }
    }
}
