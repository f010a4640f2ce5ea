namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// Colour spaces of the design model. Stored JSON carries the numeric value, so the order of
    /// the members is fixed.
    /// </summary>
    public enum ColorSpace
    {
        Rgb,
        Cmyk,
        Grayscale,
        Lab,
        Spot,
        Bitmap,
        Duotone,
        Indexed,
        Multichannel
    }
}
