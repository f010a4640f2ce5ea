namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// What a barcode encodes and how it is drawn: the content kinds of a QR code (a link, a
    /// phone number, a business card, raw data), the styles of a QR code (regular, framed,
    /// nested), the PDF417 variant and the GS1 (FNC1) form of a linear code.
    /// </summary>
    public enum BarcodeSubType
    {
        Undefined,
        Default,
        Auto,
        Url,
        Website,
        Phone,
        VCard,
        VCardQRMergeTags,
        Data,
        Regular,
        Framed,
        Nested,
        Pdf417,
        FNC1_In_First_Position,
        DataMatrixEcc200
    }
}
