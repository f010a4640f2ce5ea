namespace Dalrivex.DesignAtoms.Convert.Unit
{
    /// <summary>
    /// Lists supported types of units, which surface (or image)
    /// sizes can be converted to DesignAtom's pixels.
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Values start at 1, so a default of 0 is none of these.
        /// </summary>
        Pixel = 1,
        Point,
        Pica,
        Inch,
        Mm,
        Cm,
        /// <summary>
        /// Needs a context value to resolve.
        /// </summary>
        Percentage, // = 7 - context-dependent value e.g., part of parent surface width
        Em,
        Ex
    }
}
