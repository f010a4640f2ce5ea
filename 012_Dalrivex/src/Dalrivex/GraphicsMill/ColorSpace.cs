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

        /// <summary>One bit a pixel, black and white: a colour mode of PSD documents.</summary>
        Bitmap = 0x11000000,

        /// <summary>Grayscale printed with one to four inks: a colour mode of PSD documents.</summary>
        DuoTone = 0x13000000,

        /// <summary>Separate ink channels with no composite: a colour mode of PSD documents.</summary>
        MultiChannel = 0x46000000,
        Indexed = 0x47000000
    }
}
