namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// The kind of content a barcode (mostly a QR code) encodes.
    /// </summary>
    public enum BarcodeSubType
    {
        Undefined,
        Url,
        Phone,
        VCard
    }
}
