/*
 * Sealed Frame subclass for a TIFF extra channel, holding its index.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed class TiffExtraChannel : Frame
    {
        private int _index;
    }
}
