/*
 * Stream helpers that encode a stream's bytes as Base64 and make a stream seekable and rewound
 * before it is read.
 */
using System;
using System.IO;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class StreamExtensionMethods
    {
        public static string ToBase64(this Stream source)
        {
            // A MemoryStream is encoded in full from its start, whatever its Position; any other
            // stream is copied from its current position to the end.
            if (source is MemoryStream)
            {
                return System.Convert.ToBase64String((source as MemoryStream).ToArray());
            }

            using (var ms = new MemoryStream())
            {
                source.CopyTo(ms);
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }

        public static Stream EnsureStreamIsSeekable(this Stream source)
        {
            // Null and seekable streams come back as the same instance. A non-seekable stream is
            // read to its end into a new MemoryStream rewound to zero, and the original is left
            // consumed and not disposed.
            if (source == null || source.CanSeek) return source;
            var ms = new MemoryStream();
            source.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public static Stream EnsureStreamAtZeroPosition(this Stream stream)
        {
            // A seekable input is rewound in place, so the caller's own stream moves to zero; a
            // null input throws NullReferenceException at the Position assignment.
            stream = stream.EnsureStreamIsSeekable();
            stream.Position = 0;
            return stream;
        }
    }
}
