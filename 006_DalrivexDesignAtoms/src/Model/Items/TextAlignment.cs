namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Horizontal alignment of text lines; the JustifyLastLine values justify all lines but the
    /// last, which is aligned as named.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
        Justify,
        JustifyLastLineLeft,
        JustifyLastLineCenter,
        JustifyLastLineRight
    }
}
