/*
 * Path combining rules; Exclude is 0, so it is the default value.
 */
namespace Dalrivex.GraphicsMill.Codecs.ClippingPath
{
    public enum FillRule
    {
        Exclude = 0,
        Combine = 1,
        Subtract = 2,
        Intersect = 3
    }
}
