namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// A page box of a PDF document.
    /// </summary>
    public enum PdfBox
    {
        CropBox,
        BleedBox,
        TrimBox
    }
}
