/*
 * Gives lazy, cached access to one template image that ITemplateStorage finds by Type and Name.
 * The first read of Stream copies the storage stream into memory once and closes it, and every
 * later read returns a fresh in-memory copy. Format uses such a copy to recognize the file format
 * once and then caches it. Metadata is fetched from storage on first use and cached. Dispose
 * releases the buffered copy, after which reading Stream again fails.
 */
namespace Dalrivex.DesignAtoms.Convert.Unit
{
    using System;
    using System.IO;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.GraphicsMill.Codecs;

    public class TemplateImage : IDisposable
    {
        private readonly TemplateStorage.ITemplateStorage _templateStorage;

        private FileFormat? _format;

        private TemplateImageMetadata _metadata;

        private StreamHolder _stream;

        /// <summary>
        /// Only stores its arguments; storage is not touched until Format, Metadata or Stream is
        /// read.
        /// </summary>
        public TemplateImage(
            string name,
            TemplateImageType type,
            TemplateStorage.ITemplateStorage templateStorage)
        {
            this.Name = name;
            this.Type = type;
            this._templateStorage = templateStorage;
        }

        public string Name { get; }

        public TemplateImageType Type { get; }

        public FileFormat Format
        {
            get
            {
                if (this._format != null)
                {
                    return this._format.Value;
                }

                this._format = ImageReader.RecognizeFormat(this.Stream);

                return this._format.Value;
            }
        }

        public Dalrivex.DesignAtoms.Convert.TemplateStorage.TemplateImageMetadata Metadata
        {
            get
            {
                if (this._metadata != null)
                {
                    return this._metadata;
                }

                // A null from storage is not remembered, so every later access asks storage again.
                this._metadata = this._templateStorage.GetMetadata(this.Type, this.Name);
                return this._metadata;
            }
        }

        /// <summary>
        /// Every call returns a new MemoryStream at position 0 that the caller owns, and reading or
        /// seeking it leaves the cached buffer untouched.
        /// </summary>
        public Stream Stream
        {
            get
            {
                if (this._stream != null)
                {
                    return this._stream.GetStream();
                }

                using (Stream templateImageStream = this._templateStorage.GetStream(this.Type, this.Name))
                {
                    this._stream = new StreamHolder(templateImageStream);
                }

                return this._stream.GetStream();
            }
        }

        public void Dispose()
        {
            this._stream?.Dispose();
        }

        private class StreamHolder : IDisposable
        {
            private readonly MemoryStream _stream;

            private readonly object _streamLocker = new object();

            public StreamHolder(Stream stream)
            {
                this._stream = new MemoryStream();
                // The whole source is read here, so the storage stream can be closed right after
                // construction.
                stream.CopyTo(this._stream);
                this._stream.Position = 0;
            }

            public Stream GetStream()
            {
                // CopyTo moves the shared buffer's position, so copies are made one at a time and
                // the position is reset to 0 for the next caller.
                lock (this._streamLocker)
                {
                    var newStream = new MemoryStream();
                    this._stream.CopyTo(newStream);
                    this._stream.Position = 0;

                    newStream.Position = 0;
                    return newStream;
                }
            }

            public void Dispose()
            {
                this._stream?.Dispose();
            }
        }
    }
}
