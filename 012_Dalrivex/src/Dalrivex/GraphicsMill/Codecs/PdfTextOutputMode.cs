namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Zero keeps text as text; Outlines is opt-in.
    /// </summary>
    public enum PdfTextOutputMode
    {
        Text = 0,
        Outlines = 1
    }
}
