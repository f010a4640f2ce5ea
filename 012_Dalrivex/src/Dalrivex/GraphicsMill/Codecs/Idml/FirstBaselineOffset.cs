/*
 * First baseline offset rules; Ascent is 0, so it is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum FirstBaselineOffset
    {
        Ascent = 0,
        CapHeight = 1,
        Leading = 2,
        EmboxHeight = 3,
        XHeight = 4,
        FixedHeight = 5
    }
}
