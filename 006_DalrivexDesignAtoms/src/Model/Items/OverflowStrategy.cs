namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// What a text box does with text that does not fit: fit it automatically, enlarge the box,
    /// reduce the type size, or crop the text.
    /// </summary>
    public enum OverflowStrategy
    {
        Auto,
        ExpandBox,
        ReduceType,
        Crop
    }
}
