namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// The barcode kind stored by items before the format and subtype were kept apart: the QR
    /// content kinds and the linear and 2D formats. Only the upgrade of stored barcode items reads
    /// it.
    /// </summary>
    public enum BarcodeType
    {
        QrUrl,
        QrPhone,
        QrVCard,
        Ean8,
        Ean13,
        UpcA,
        UpcE,
        Pdf417,
        DataMatrix
    }
}
