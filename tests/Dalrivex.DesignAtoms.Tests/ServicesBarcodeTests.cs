using System;
using System.IO;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ServicesBarcodeTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "barcodes-" + Guid.NewGuid().ToString("N"));
        private readonly FileCache _fileCache;
        private readonly BarcodeService _barcodeService;

        public ServicesBarcodeTests()
        {
            _fileCache = new FileCache(new FileCacheConfiguration(new DefaultApplicationEnvironment()) { RootPath = _root });
            _barcodeService = new BarcodeService(new BarcodeGenerator(), _fileCache, null);
        }

        [Fact]
        public void QrCodeImageDecodesBackToItsContent()
        {
            var data = new BarcodeData { BarcodeFormat = WritableBarcodeFormat.QR_CODE, BarcodeSubType = BarcodeSubType.Url, Url = "https://example.test/card?id=42" };

            var storageId = _barcodeService.GetBarcodeStorageId(data, 150f, 144);

            using (var stream = _fileCache.GetReadStream(storageId))
            using (var image = new System.Drawing.Bitmap(stream))
            {
                Assert.Equal(300, image.Width);
                Assert.Equal(data.Url, new ZXing.BarcodeReader().Decode(image)?.Text);
            }
        }

        [Fact]
        public void InvalidContentIsRefused()
        {
            var ean = new BarcodeData { BarcodeFormat = WritableBarcodeFormat.EAN_13, BarcodeValue = "40063813ABC" };
            var imb = new BarcodeData { BarcodeFormat = WritableBarcodeFormat.Imb, BarcodeValue = "0123" };

            Assert.True(_barcodeService.ValidateBarcodeContentData(ean).Error);
            Assert.True(_barcodeService.ValidateBarcodeContentData(imb).Error);
            Assert.False(_barcodeService.ValidateBarcodeContentData(new BarcodeData { BarcodeFormat = WritableBarcodeFormat.EAN_13, BarcodeValue = "4006381333931" }).Error);
        }

        public void Dispose()
        {
            _fileCache.Dispose();
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
