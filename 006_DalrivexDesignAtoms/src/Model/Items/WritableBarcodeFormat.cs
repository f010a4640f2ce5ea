namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Barcode formats an item can be rendered in; apart from Imb and Databar the names are those
    /// of ZXing.BarcodeFormat, which the handlers parse by name.
    /// </summary>
    public enum WritableBarcodeFormat
    {
        AZTEC,
        CODABAR,
        CODE_39,
        CODE_93,
        CODE_128,
        DATA_MATRIX,
        EAN_8,
        EAN_13,
        ITF,
        MSI,
        PDF_417,
        PLESSEY,
        QR_CODE,
        UPC_A,
        UPC_E,
        Imb,
        Databar,
        EAN_128
    }
}
