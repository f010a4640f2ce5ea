/*
 * JPEG scale factors: member value n means a factor of 2 to the n, so x4 is 2.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum JpegScale
    {
        x1 = 0,
        x2 = 1,
        x4 = 2,
        x8 = 3
    }
}
