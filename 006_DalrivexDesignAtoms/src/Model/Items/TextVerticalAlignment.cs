namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Vertical alignment of text in its box.
    /// </summary>
    public enum TextVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
