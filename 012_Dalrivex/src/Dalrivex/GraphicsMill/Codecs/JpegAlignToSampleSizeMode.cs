/*
 * JPEG sample-size alignment by Crop (0, the default) or Patch (1).
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum JpegAlignToSampleSizeMode
    {
        Crop = 0,
        Patch = 1
    }
}
