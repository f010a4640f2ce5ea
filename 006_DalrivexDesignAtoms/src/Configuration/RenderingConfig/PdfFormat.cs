namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// The PDF standard rendered output follows.
    /// </summary>
    public enum PdfFormat
    {
        Default,
        PDFx4
    }
}
