namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Which rectangle of a print area PrintArea.GetBounds returns.
    /// </summary>
    public enum PrintAreaBoundsType
    {
        Trim,
        Bleed,
        Total
    }
}
