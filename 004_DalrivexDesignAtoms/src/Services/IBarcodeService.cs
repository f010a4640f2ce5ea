namespace Dalrivex.DesignAtoms.Services
{
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Validators;

    using ZXing;

    /// <summary>
    /// Barcode service interface
    /// </summary>
    public interface IBarcodeService
    {
        /// <summary>
        /// Validates barcode data
        /// </summary>
        /// <returns>Validation result</returns>
        ValidationResult ValidateBarcodeContentData(BarcodeData barcode);
        
        /// <summary>
        /// Gets storage id for barcode data
        /// </summary>
        string GetBarcodeStorageId(BarcodeData barcodeData,
            float dpi, int size, string stubText = "Sample", string stubPostScriptName = null);

        /// <summary>
        /// Gets storage id for barcode data
        /// </summary>
        string GetBarcodeStorageId(BarcodeFormat barcodeFormat, string content,
            float dpi, int size, string stubText = "Sample", string stubPostScriptName = null);

        /// <summary>
        /// Gets barcode image meta data
        /// </summary>
        ImageMetaData GetBarcodeMetadata(BarcodeFormat barcodeFormat, string content, float dpi,
            int size, string stubText = "Sample", string stubPostScriptName = null, string name = "");

        /// <summary>
        /// Gets barcode image meta data
        /// </summary>
        ImageMetaData GetBarcodeMetadata(BarcodeData barcodeData, float dpi, int size,
            string stubText = "Sample", string stubPostScriptName = null, string name = "");
    }
}
