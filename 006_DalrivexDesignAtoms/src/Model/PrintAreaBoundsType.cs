namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Which rectangle of a print area PrintArea.GetBounds returns; kinds it does not tell
    /// apart give the trim bounds.
    /// </summary>
    public enum PrintAreaBoundsType
    {
        Trim,
        Bleed,
        Total,
        Source,
        Crop,
        NotExpandedBleed,
        MarginIfExists,
        WithMarginSafetyLinesCropMarks
    }
}
