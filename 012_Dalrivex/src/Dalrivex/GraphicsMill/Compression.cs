/*
 * Compresses and decompresses whole byte arrays in GZip format through in-memory streams, so that
 * Unzip of Zip's output returns the original bytes.
 */
using System.IO;
using System.IO.Compression;

namespace Dalrivex.GraphicsMill
{
    internal class Compression
    {
        private Compression()
        {
        }

        public static byte[] Zip(byte[] input)
        {
            var memoryStream = new MemoryStream();
            var packStream = new GZipStream(memoryStream, CompressionMode.Compress);
            packStream.Write(input, 0, input.Length);
            // Closing flushes the final compressed data into memoryStream; MemoryStream.ToArray
            // still works after the stream is closed.
            packStream.Close();
            return memoryStream.ToArray();
        }

        public static byte[] Unzip(byte[] input)
        {
            var unpackStream = new GZipStream(new MemoryStream(input), CompressionMode.Decompress);
            var memoryStream = new MemoryStream();
            StreamUtils.Copy(unpackStream, memoryStream);
            return memoryStream.ToArray();
        }
    }
}
