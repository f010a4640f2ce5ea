/*
 * Fitting anchors; TopLeft is 0 and Center is 4, an order unlike AutoSizingReferencePoint.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum FittingAlignment
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        LeftCenter = 3,
        Center = 4,
        RightCenter = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8
    }
}
