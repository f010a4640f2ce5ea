namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// A fitting of text to its box that is scheduled for the next layout.
    /// </summary>
    public enum FitMode
    {
        ShrinkFont
    }
}
