namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Writing direction of a paragraph.
    /// </summary>
    public enum ParagraphDirection
    {
        Default,
        LeftToRight,
        RightToLeft
    }
}
