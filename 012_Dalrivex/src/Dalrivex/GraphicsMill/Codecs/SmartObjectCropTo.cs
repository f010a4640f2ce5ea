/*
 * Page boxes a smart object can crop to; None is 0.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum SmartObjectCropTo
    {
        None = 0,
        ArtBox = 1,
        BleedBox = 2,
        BoundingBox = 3,
        CropBox = 4,
        MediaBox = 5,
        TrimBox = 6
    }
}
