/*
 * Auto-size anchors; Center is 0 here, unlike FittingAlignment, where Center is 4.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum AutoSizingReferencePoint
    {
        Center = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        LeftCenter = 4,
        RightCenter = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8
    }
}
