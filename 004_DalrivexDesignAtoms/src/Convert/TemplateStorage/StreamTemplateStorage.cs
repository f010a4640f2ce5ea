/*
 * Serves template images from streams handed in at construction, copying each one into memory
 * under its name so it can be read any number of times. Each input is rewound if it can seek, then
 * copied into a StreamHolder. A metadata entry with the copied length and the load time is
 * recorded next to it, and both collections are filled only while constructing. Lookups match on
 * name alone; the image type only appears in log text and in the not-found exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public class StreamTemplateStorage : ITemplateStorage
    {
        private const string StorageName = "StreamStorage";
        /// <summary>
        /// Uses the default string comparer, so names that differ only in case are separate
        /// entries.
        /// </summary>
        private readonly Dictionary<string, StreamHolder> _imageStreams;
        /// <summary>
        /// Holds the same names as _imageStreams, kept in step by HandleInputStream, and is
        /// searched linearly by Name.
        /// </summary>
        private readonly List<TemplateImageMetadata> _imageMetadata;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The content is copied at once, and this class does not dispose the passed stream.
        /// </summary>
        public StreamTemplateStorage(string name, Stream stream) : this()
        {
            HandleInputStream(name, stream);
        }

        /// <summary>
        /// Each entry is handled in turn, so a duplicate name throws partway, after earlier entries
        /// have already been copied.
        /// </summary>
        public StreamTemplateStorage(Dictionary<string, Stream> streams) : this()
        {
            foreach (var kv in streams)
            {
                HandleInputStream(kv.Key, kv.Value);
            }
        }

        private StreamTemplateStorage()
        {
            _imageStreams = new Dictionary<string, StreamHolder>();
            _imageMetadata = new List<TemplateImageMetadata>();

        }

        public Stream GetStream(TemplateImageType type, string name)
        {
            var info = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"GetStream. Start: {info}");
                // A null name makes TryGetValue throw ArgumentNullException, which the general
                // catch below logs and rethrows.
                _imageStreams.TryGetValue(name, out var result);

                if (result == null)
                {
                    throw new TemplateImageNotFoundException(StorageName, type, name);
                }
                // Each call returns a new copy, so the caller may dispose or move it without
                // touching the stored bytes.
                var stream = result.GetStream();
                _logger.TraceExt($"GetStream. Finish: {info} size '{stream.Length}'");
                return stream;
            }
            catch (TemplateImageNotFoundException e)
            {
                _logger.ErrorExt(e, $"GetStream. Not found: {info}");
                throw;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"GetStream. Fail: {info}");
                throw;
            }
        }
        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            var info = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"GetMetadata. Start: {info}");
                // SingleOrDefault cannot find two matches here: a duplicate name already fails on
                // the dictionary Add before its metadata is recorded.
                var result = _imageMetadata.SingleOrDefault(x => x.Name == name);
                if (result == null)
                {
                    throw new TemplateImageNotFoundException(StorageName, type, name);
                }
                _logger.TraceExt($"GetMetadata. Finish: {info} size '{result.FileSize}' " +
                                 $"date '{result.LastModified:dd/MM/yyyy hh:mm:ss}'");
                return result;
            }
            catch (TemplateImageNotFoundException e)
            {
                _logger.ErrorExt(e, $"GetMetadata. Not found: {info}");
                throw;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"GetMetadata. Fail: {info}");
                throw;
            }
        }

        public bool IsExists(TemplateImageType type, string name)
        {
            var info = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"IsExists. Start: {info}");
                // A null name returns false, because the dictionary can never have stored a null
                // key.
                var result = _imageMetadata.SingleOrDefault(x => x.Name == name);
                return result != null;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"IsExists. Fail: {info}");
                throw;
            }
        }

        /// <summary>
        /// A seekable stream is rewound before it is copied, and Length is taken from the copy; the
        /// recorded date is the time of loading, not a file date.
        /// </summary>
        private void HandleInputStream(string name, Stream stream)
        {
            // Rewinding first makes the copy hold the whole content. For example, a 10-byte
            // seekable stream left at position 4 is set back to 0, and 10 bytes are copied with
            // Length 10.
            TryToSetPosition(stream);
            var holder = new StreamHolder(stream);
            // Add runs before the metadata is recorded, so a duplicate name throws with no extra
            // metadata entry left behind.
            _imageStreams.Add(name, holder);
            _imageMetadata.Add(new TemplateImageMetadata(name, holder.Length, DateTime.UtcNow));
        }

        /// <summary>
        /// A stream that cannot seek is read from where it stands; a seekable stream is rewound to
        /// position zero.
        /// </summary>
        private static void TryToSetPosition(Stream stream)
        {
            // CanSeek is tested first, so Position is never read on a stream that may not support
            // it.
            if (!stream.CanSeek || stream.Position == 0)
            {
                return;
            }
            if  (stream.CanSeek)
            {
                stream.Position = 0;
            }
            else
            {
                throw new NotSupportedException("Source stream does not support seeking.");
            }
        }

        /// <summary>
        /// Owns a private in-memory copy of the source bytes, with its position kept at zero
        /// between calls.
        /// </summary>
        private class StreamHolder
        {
            private readonly MemoryStream _stream;
            private readonly object _streamLocker = new object();

            public long Length => _stream.Length;

            public StreamHolder(Stream stream)
            {
                _stream = new MemoryStream();
                // CopyTo reads from the source's current position to its end.
                stream.CopyTo(_stream);
                _stream.Position = 0;
            }

            public Stream GetStream()
            {
                // Each copy moves the shared stream's position, so the lock keeps concurrent
                // callers from reading at the wrong offset.
                lock (_streamLocker)
                {
                    var outputStream = new MemoryStream();
                    _stream.CopyTo(outputStream);
                    // Rewinding the shared copy lets the next call start from the beginning.
                    _stream.Position = 0;
                    // The returned stream is rewound so the caller reads from its first byte.
                    outputStream.Position = 0;
                    return outputStream;
                }
            }
        }
    }
}
