/*
 * User callback that builds a CustomImageReader over a given Stream.
 */
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    public delegate CustomImageReader CustomReaderCreateCallback(Stream stream);
}
