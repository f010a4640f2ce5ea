namespace Dalrivex.DesignAtoms.Services
{
    using System;
    using System.Linq;

    using Dalrivex.DesignAtoms.Convert;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Serialization;
    using Dalrivex.DesignAtoms.Services.IMB;
    using Dalrivex.DesignAtoms.Storage.FileCache;
    using Dalrivex.DesignAtoms.Validators;
    using Dalrivex.GraphicsMill.Codecs;

    using ZXing;

    /// <summary>
    /// Checks barcode content and stores barcode images in the file cache. An image's id is made
    /// from everything that shapes it, so the same request reuses the stored file. Empty content
    /// gives a sample image labelled with the stub text.
    /// </summary>
    public class BarcodeService : IBarcodeService
    {
        private readonly IBarcodeGenerator _barcodeGenerator;
        private readonly IFileCache _fileCache;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        public BarcodeService(IBarcodeGenerator barcodeGenerator, IFileCache fileCache, IFileCacheImageParamsReader fileCacheImageParamsReader)
        {
            _barcodeGenerator = barcodeGenerator;
            _fileCache = fileCache;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
        }

        /// <summary>
        /// An error result when the format is missing, the content is empty, or the content cannot
        /// be encoded in the format (with the encoder's message).
        /// </summary>
        public ValidationResult ValidateBarcodeContentData(BarcodeData barcode)
        {
            if (barcode?.BarcodeFormat == null)
                return new ValidationResult(true, "Barcode format is not specified.");

            var content = BarcodeDataSerializer.Serialize(barcode);
            if (string.IsNullOrEmpty(content))
                return new ValidationResult(true, "Barcode content is empty.");

            var format = ToZXingFormat(barcode.BarcodeFormat.Value);
            try
            {
                if (format == BarcodeFormat.IMB)
                {
                    if (!Imb.IsEncoded(content) && !Imb.Validate(content))
                        return new ValidationResult(true, $"'{content}' is wrong string for IMB barcode.");
                }
                else if (format == BarcodeFormat.RSS_EXPANDED)
                {
                    _barcodeGenerator.CreateBarcodeImage(content, format, 72f, 100).Dispose();
                }
                else
                {
                    new BarcodeWriterPixelData { Format = format }.Encode(content);
                }
            }
            catch (Exception ex)
            {
                return new ValidationResult(true, ex.InnerException?.Message ?? ex.Message);
            }

            return new ValidationResult(false);
        }

        public string GetBarcodeStorageId(BarcodeData barcodeData, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            if (barcodeData?.BarcodeFormat == null)
                throw new ArgumentException("Barcode format is not specified.", nameof(barcodeData));

            return GetBarcodeStorageId(ToZXingFormat(barcodeData.BarcodeFormat.Value), BarcodeDataSerializer.Serialize(barcodeData),
                dpi, size, stubText, stubPostScriptName);
        }

        public string GetBarcodeStorageId(BarcodeFormat barcodeFormat, string content, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            var isSample = string.IsNullOrEmpty(content);
            var storageId = Md5Utils.ComputeObjectsCacheName(
                new object[] { "barcode", barcodeFormat.ToString(), content, dpi, size, isSample ? stubText : null, isSample ? stubPostScriptName : null },
                ".png");

            if (_fileCache.FileExists(storageId))
                return storageId;

            using (var bitmap = isSample
                       ? _barcodeGenerator.CreateBarcodeSampleImage(barcodeFormat, dpi, size, stubText, stubPostScriptName)
                       : _barcodeGenerator.CreateBarcodeImage(content, barcodeFormat, dpi, size))
            {
                _fileCache.WriteToStream(storageId, stream => bitmap.Save(stream, new PngSettings()));
            }

            return storageId;
        }

        public ImageMetaData GetBarcodeMetadata(BarcodeFormat barcodeFormat, string content, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null, string name = "")
        {
            var storageId = GetBarcodeStorageId(barcodeFormat, content, dpi, size, stubText, stubPostScriptName);
            return ImageMetadataFactory.Create(_fileCacheImageParamsReader, storageId, name);
        }

        public ImageMetaData GetBarcodeMetadata(BarcodeData barcodeData, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null, string name = "")
        {
            var storageId = GetBarcodeStorageId(barcodeData, dpi, size, stubText, stubPostScriptName);
            return ImageMetadataFactory.Create(_fileCacheImageParamsReader, storageId, name);
        }

        /// <summary>
        /// Intelligent Mail and GS1 DataBar have their own ZXing formats, GS1-128 (EAN_128) is
        /// Code 128; every other format is matched by name, ignoring case and underscores.
        /// </summary>
        private static BarcodeFormat ToZXingFormat(WritableBarcodeFormat format)
        {
            if (format == WritableBarcodeFormat.Imb)
                return BarcodeFormat.IMB;
            if (format == WritableBarcodeFormat.Databar)
                return BarcodeFormat.RSS_EXPANDED;
            if (format == WritableBarcodeFormat.EAN_128)
                return BarcodeFormat.CODE_128;

            var name = Normalize(format.ToString());
            foreach (BarcodeFormat candidate in Enum.GetValues(typeof(BarcodeFormat)))
            {
                if (Normalize(candidate.ToString()) == name)
                    return candidate;
            }

            throw new NotSupportedException($"The {format} barcode format is not supported.");
        }

        private static string Normalize(string name)
        {
            return new string(name.Where(c => c != '_').ToArray()).ToUpperInvariant();
        }
    }
}
