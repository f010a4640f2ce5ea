/*
 * Colour depth per channel; Bit8 is 0, so it is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum ColorBitDepth
    {
        Bit8 = 0,
        Bit16 = 1
    }
}
