using System;
using Dalrivex.DesignAtoms.Services.IMB;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesImbTests
    {
        [Fact]
        public void TrackingCodeEncodesToTheSpecificationsBars()
        {
            Assert.Equal("ATTFATTDTTADTAATTDTDTATTDAFDDFADFDFTFFFFFTATFAAAATDFFTDAADFTFDTDT", Imb.Encode("01234567094987654321"));
        }

        [Fact]
        public void CodeWithABadBarcodeIdentifierIsRefused()
        {
            Assert.False(Imb.Validate("05234567094987654321"));
            Assert.Throws<ArgumentException>(() => Imb.Encode("05234567094987654321"));
        }
    }
}
