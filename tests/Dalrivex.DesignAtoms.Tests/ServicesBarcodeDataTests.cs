using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesBarcodeDataTests
    {
        [Fact]
        public void QrBusinessCardBecomesAVCardAndAnEmptyOneBecomesNothing()
        {
            var card = new BarcodeData
            {
                BarcodeFormat = WritableBarcodeFormat.QR_CODE,
                BarcodeSubType = BarcodeSubType.VCard,
                FirstName = "Ada",
                LastName = "Lovelace",
                MobilePhone = "+44 20 0000 0000"
            };

            var content = BarcodeDataSerializer.Serialize(card);

            Assert.StartsWith("BEGIN:VCARD", content);
            Assert.Contains("N:Lovelace;Ada", content);
            Assert.Contains("TEL;CELL:+44 20 0000 0000", content);
            Assert.EndsWith("END:VCARD", content);
            Assert.Null(BarcodeDataSerializer.Serialize(new BarcodeData { BarcodeFormat = WritableBarcodeFormat.QR_CODE }));
            Assert.Equal("4006381333931", BarcodeDataSerializer.Serialize(new BarcodeData { BarcodeFormat = WritableBarcodeFormat.EAN_13, BarcodeValue = "4006381333931" }));
        }
    }
}
