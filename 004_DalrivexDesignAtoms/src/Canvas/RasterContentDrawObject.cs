/*
 * Pairs a content stream with its file format and owns that stream: Dispose closes it.
 */
using System.IO;
using Dalrivex.DesignAtoms.Model.Configuration;

namespace Dalrivex.DesignAtoms.Canvas
{
    internal class RasterContentDrawObject : ContentDrawObject
    {
        public FileFormat Format { get; }

        public Stream Stream { get; }

        public RasterContentDrawObject(Stream stream, FileFormat format)
        {
            Stream = stream;
            Format = format;
        }

        /// <summary>
        /// Proxies share this stream, so disposing the original affects them too.
        /// </summary>
        public override void Dispose()
        {
            Stream.Dispose();

            base.Dispose();
        }
    }
}
