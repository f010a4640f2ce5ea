/*
 * TIFF extra channel kinds; Undefined is 0, so it is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum TiffChannelType
    {
        Undefined = 0,
        PremultipliedAlpha = 1,
        Alpha = 2,
        Color = 3
    }
}
