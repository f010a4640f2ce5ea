namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Which font metric places the first baseline of bounded text below the top of its box.
    /// </summary>
    public enum FirstBaselineOffset
    {
        AscenderHeight,
        CapHeight,
        XHeight,
        LineHeight,
        Leading,
        Fixed,
        EmHeightAscent
    }
}
