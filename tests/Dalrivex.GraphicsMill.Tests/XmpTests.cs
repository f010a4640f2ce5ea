using System;
using Dalrivex.GraphicsMill.Codecs;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class XmpTests
    {
        [Fact]
        public void ArrayNodeRefusesANodeThatWouldCloseACycle()
        {
            XmpArrayNode outer = new XmpArrayNode();
            XmpArrayNode inner = new XmpArrayNode();
            XmpArrayNode innermost = new XmpArrayNode();
            outer.Add(inner);
            inner.Add(innermost);

            Assert.Throws<ArgumentException>(() => innermost.Add(outer));
            Assert.Empty(innermost);
            Assert.Single(outer);
        }

        [Fact]
        public void LocalizedTextItemHasNoChildrenToEnumerate()
        {
            Assert.Empty(new XmpLocalizedTextItemNode { Value = "Title" });
        }
    }
}
