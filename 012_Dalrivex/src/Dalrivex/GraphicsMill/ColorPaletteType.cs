/*
 * Palette sources; Adaptive is 0, so it is the default palette type.
 */
namespace Dalrivex.GraphicsMill
{
    public enum ColorPaletteType
    {
        Adaptive = 0,
        Custom = 1,
        WebSafe = 2,
        Windows = 3,
        Mac = 4,
        Grayscale = 5,
        BlackWhite = 6,
        NeuQuant = 7
    }
}
