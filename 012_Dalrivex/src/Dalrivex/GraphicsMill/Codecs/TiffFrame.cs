/*
 * Sealed Frame subclass holding a TIFF frame's read-only extra channels.
 */
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed class TiffFrame : Frame
    {
        private ReadOnlyCollection<TiffExtraChannel> _extraChannels;
    }
}
