namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// How other text wraps around an item.
    /// </summary>
    public enum TextWrappingMode
    {
        None,
        BoundingBox,
        ContourItem
    }
}
