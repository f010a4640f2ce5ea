/*
 * Serialises a colour profile into a new in-memory stream and rewinds it so the caller can read it
 * from the start.
 */
using Dalrivex.GraphicsMill;
using System.IO;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class ColorProfileExtensionMethods
    {
        public static Stream GetStream(this ColorProfile colorProfile)
        {
            var stream = new MemoryStream();
            colorProfile.Save(stream);
            // Without the rewind, a reader would start at the end and see no data; the caller owns
            // and disposes the stream.
            stream.Position = 0;
            return stream;
        }
    }
}
