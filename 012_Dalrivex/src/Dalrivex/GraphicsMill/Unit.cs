/*
 * Measurement units; Pixel is 0, so pixels are the default unit.
 */
namespace Dalrivex.GraphicsMill
{
    public enum Unit
    {
        Pixel = 0,
        Inch = 1,
        Mm = 2,
        Cm = 3,
        M = 4,
        Point = 5,
        Pica = 6,
        Column = 7,
        Twip = 8,
        Document = 9
    }
}
