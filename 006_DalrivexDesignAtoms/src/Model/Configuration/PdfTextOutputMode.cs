namespace Dalrivex.DesignAtoms.Model.Configuration
{
    /// <summary>
    /// How text is written to PDF output: as text, as vector paths, or chosen automatically.
    /// </summary>
    public enum PdfTextOutputMode
    {
        Auto,
        Text,
        VectorPath
    }
}
