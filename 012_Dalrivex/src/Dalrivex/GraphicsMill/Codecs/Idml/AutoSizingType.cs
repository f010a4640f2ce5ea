/*
 * Frame auto-sizing modes; Off is 0, so auto-sizing is off by default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum AutoSizingType
    {
        Off = 0,
        HeightOnly = 1,
        WidthOnly = 2,
        HeightAndWidth = 3,
        HeightAndWidthProportionally = 4
    }
}
