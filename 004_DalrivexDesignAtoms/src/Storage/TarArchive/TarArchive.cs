using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Dalrivex.DesignAtoms.Storage.TarArchive
{
    /// <summary>
    /// A POSIX (ustar) tar archive over a stream. In Create mode files are appended as they are
    /// added and the end-of-archive blocks are written on Dispose; in Read mode the entries are
    /// indexed when the archive is opened. Names longer than 100 characters are stored with a
    /// GNU long-name entry. The archive does not close the stream.
    /// </summary>
    public class TarArchive : BaseArchive
    {
        public enum Mode
        {
            Create,
            Read
        }

        private const int BlockSize = 512;

        private readonly Stream _stream;
        private readonly Mode _mode;
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        private readonly List<string> _order = new List<string>();
        private bool _disposed;

        public TarArchive(Stream stream, Mode mode)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _mode = mode;

            if (mode == Mode.Read)
            {
                ReadIndex();
            }
        }

        public override void AddFileWithId(string fileId, string filePath, bool isSource = false)
        {
            using (var stream = File.OpenRead(filePath))
            {
                AddFileWithId(fileId, stream, isSource);
            }
        }

        public override void AddFileWithId(string fileId, Stream fileData, bool isSource = false)
        {
            WriteToStream(fileId, fileData.CopyTo);
        }

        /// <summary>
        /// The action's output becomes the file's content.
        /// </summary>
        public void WriteToStream(string fileId, Action<Stream> action)
        {
            if (_mode != Mode.Create)
                throw new InvalidOperationException("The archive is open for reading.");

            byte[] data;
            using (var buffer = new MemoryStream())
            {
                action(buffer);
                data = buffer.ToArray();
            }

            var name = NormalizeName(fileId);
            var nameBytes = Encoding.UTF8.GetBytes(name);
            if (nameBytes.Length > 100)
            {
                var longName = nameBytes.Concat(new byte[] { 0 }).ToArray();
                WriteHeader("././@LongLink", longName.Length, 'L');
                WriteData(longName);
            }

            WriteHeader(name, data.Length, '0');
            var offset = _stream.CanSeek ? _stream.Position : -1;
            WriteData(data);

            AddEntry(name, offset, data.Length);
        }

        public override Stream GetReadStream(string fileId, bool isSource = false)
        {
            if (!_entries.TryGetValue(NormalizeName(fileId), out var entry))
                return null;

            if (!_stream.CanSeek || !_stream.CanRead || entry.Offset < 0)
                throw new NotSupportedException("The archive's stream cannot be read back.");

            var position = _stream.Position;
            try
            {
                _stream.Position = entry.Offset;
                var data = ReadExactly(entry.Length);
                return new MemoryStream(data, false);
            }
            finally
            {
                _stream.Position = position;
            }
        }

        public override bool FileExists(string fileId)
        {
            return _entries.ContainsKey(NormalizeName(fileId));
        }

        public override IEnumerable<string> GetFileList()
        {
            return _order.ToList();
        }

        public override void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            if (_mode == Mode.Create)
            {
                _stream.Write(new byte[BlockSize * 2], 0, BlockSize * 2);
                _stream.Flush();
            }
        }

        private void ReadIndex()
        {
            if (!_stream.CanSeek)
                throw new NotSupportedException("Reading a tar archive needs a seekable stream.");

            string longName = null;
            var header = new byte[BlockSize];
            while (true)
            {
                var read = ReadBlock(header);
                if (read < BlockSize || header.All(b => b == 0))
                    break;

                if (!IsChecksumValid(header))
                    throw new InvalidDataException("The stream is not a tar archive.");

                var size = (int)ParseOctal(header, 124, 12);
                var type = (char)header[156];
                var offset = _stream.Position;

                if (type == 'L')
                {
                    longName = Encoding.UTF8.GetString(ReadExactly(size)).TrimEnd('\0');
                    SkipPadding(size);
                    continue;
                }

                var name = longName ?? GetHeaderName(header);
                longName = null;
                _stream.Position = offset + Pad(size);

                if (type == '0' || type == '\0')
                {
                    AddEntry(NormalizeName(name), offset, size);
                }
            }
        }

        private void AddEntry(string name, long offset, int length)
        {
            if (!_entries.ContainsKey(name))
            {
                _order.Add(name);
            }

            _entries[name] = new Entry(offset, length);
        }

        private void WriteHeader(string name, long size, char type)
        {
            var header = new byte[BlockSize];
            var nameBytes = Encoding.UTF8.GetBytes(name);
            Array.Copy(nameBytes, header, Math.Min(nameBytes.Length, 100));
            WriteOctal(header, 100, 8, 420);
            WriteOctal(header, 108, 8, 0);
            WriteOctal(header, 116, 8, 0);
            WriteOctal(header, 124, 12, size);
            WriteOctal(header, 136, 12, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            header[156] = (byte)type;
            Encoding.ASCII.GetBytes("ustar\0").CopyTo(header, 257);
            Encoding.ASCII.GetBytes("00").CopyTo(header, 263);

            for (int i = 148; i < 156; i++)
                header[i] = (byte)' ';
            WriteOctal(header, 148, 7, header.Sum(b => (long)b));
            header[155] = (byte)' ';

            _stream.Write(header, 0, BlockSize);
        }

        private void WriteData(byte[] data)
        {
            _stream.Write(data, 0, data.Length);
            var padding = Pad(data.Length) - data.Length;
            if (padding > 0)
                _stream.Write(new byte[padding], 0, padding);
        }

        private static string GetHeaderName(byte[] header)
        {
            var name = Encoding.UTF8.GetString(header, 0, 100).TrimEnd('\0');
            var prefix = Encoding.UTF8.GetString(header, 345, 155).TrimEnd('\0');
            return string.IsNullOrEmpty(prefix) ? name : prefix + "/" + name;
        }

        private static bool IsChecksumValid(byte[] header)
        {
            long sum = 0;
            for (int i = 0; i < BlockSize; i++)
                sum += i >= 148 && i < 156 ? (byte)' ' : header[i];
            return sum == ParseOctal(header, 148, 8);
        }

        private static long ParseOctal(byte[] buffer, int offset, int length)
        {
            long value = 0;
            for (int i = offset; i < offset + length; i++)
            {
                var c = buffer[i];
                if (c == 0 || c == ' ')
                {
                    if (value != 0)
                        break;
                    continue;
                }

                value = value * 8 + (c - '0');
            }

            return value;
        }

        private static void WriteOctal(byte[] buffer, int offset, int length, long value)
        {
            var text = global::System.Convert.ToString(value, 8).PadLeft(length - 1, '0');
            Encoding.ASCII.GetBytes(text).CopyTo(buffer, offset);
            buffer[offset + length - 1] = 0;
        }

        private static int Pad(int size)
        {
            return (size + BlockSize - 1) / BlockSize * BlockSize;
        }

        private void SkipPadding(int size)
        {
            _stream.Position += Pad(size) - size;
        }

        private int ReadBlock(byte[] block)
        {
            int total = 0, read;
            while (total < block.Length && (read = _stream.Read(block, total, block.Length - total)) > 0)
                total += read;
            return total;
        }

        private byte[] ReadExactly(int length)
        {
            var data = new byte[length];
            int total = 0, read;
            while (total < length && (read = _stream.Read(data, total, length - total)) > 0)
                total += read;
            if (total < length)
                throw new EndOfStreamException("The tar archive is truncated.");
            return data;
        }

        private struct Entry
        {
            public Entry(long offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public long Offset { get; }

            public int Length { get; }
        }
    }
}
