namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Zero keeps text as text; VectorPath, text drawn as outlines, is opt-in.
    /// </summary>
    public enum PdfTextOutputMode
    {
        Text = 0,
        VectorPath = 1
    }
}
