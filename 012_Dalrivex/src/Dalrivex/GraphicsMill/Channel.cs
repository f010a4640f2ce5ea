/*
 * Channel indices shared across colour models, so names overlap: Red, Magenta and LabB all equal
 * 2, and Alpha is -1.
 */
namespace Dalrivex.GraphicsMill
{
    public enum Channel
    {
        Alpha = -1,
        Red = 2,
        Green = 1,
        Blue = 0,
        Cyan = 3,
        Magenta = 2,
        Yellow = 1,
        Black = 0,
        Gray = 0,
        Lightness = 0,
        LabA = 1,
        LabB = 2,
        Tint = 0
    }
}
