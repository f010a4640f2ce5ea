/*
 * WebP frame formats with implicit values: Undefined 0, VP8 1, WebP 2.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum WebPFrameFormat
    {
        Undefined,
        VP8,
        WebP
    }
}
