namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Values are passed through unchanged; keep them in step with the native core.
    /// </summary>
    public enum ColorSpace
    {
        Unknown = 0,
        Rgb = 0x01000000,
        Cmyk = 0x14000000,
        Grayscale = 0x12000000,
        Lab = 0x21000000,
        Spot = 0x45000000,
        Bitmap = 0x11000000,
        DuoTone = 0x13000000,
        MultiChannel = 0x46000000,
        Indexed = 0x47000000
    }
}
