/*
 * User callback receiving a profile string and a Stream, returning nothing.
 */
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    public delegate void ResolveProfileCallback(string profileLine, Stream stream);
}
