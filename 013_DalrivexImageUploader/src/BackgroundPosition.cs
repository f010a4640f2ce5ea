/*
 * Nine placements, one for each pairing of top, center or bottom with left, center or right.
 */
namespace Dalrivex.ImageUploader
{
    public enum BackgroundPosition
    {
        TopLeft,

        TopCenter,

        TopRight,

        CenterLeft,

        Center,

        CenterRight,

        BottomLeft,

        BottomCenter,

        BottomRight
    }
}
