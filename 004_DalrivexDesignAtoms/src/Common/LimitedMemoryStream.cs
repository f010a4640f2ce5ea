/*
 * Buffers written data in memory until its length reaches the given limit, then moves it into a
 * file at the given path and keeps working on that file. All stream members forward to whichever
 * backing stream is current. Disposing releases both streams and tries to delete the file.
 */
using System;
using System.IO;

namespace Dalrivex.DesignAtoms.Common
{
    public class LimitedMemoryStream : Stream, IDisposable
    {
        private const long SizeLimitInBytes = 2147483648;

        private readonly long _maxSizeInBytes;
        private readonly string _filePath;
        private readonly MemoryStream _ms;
        private FileStream _fs;
        private Stream _stream;
        private bool _isOverflow;

        public LimitedMemoryStream(string filePath, long maxSizeInBytes)
        {
            if (maxSizeInBytes > SizeLimitInBytes)
                throw new ArgumentException("There's a 2GB max-size-per-object limit imposed by the Microsoft CLR.", nameof(maxSizeInBytes));

            _maxSizeInBytes = maxSizeInBytes;
            _ms = new MemoryStream();
            _filePath = filePath;
            _stream = _ms;
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The check runs before the write, so a write that crosses the limit still lands in
            // memory. With limit 100 and length 90, writing 20 gives 110 in memory, and the next
            // write moves the data to the file.
            CheckOverflow();
            _stream.Write(buffer, offset, count);
        }

        public override bool CanRead => _stream.CanRead;

        public override bool CanSeek => _stream.CanSeek;

        public override bool CanWrite => _stream.CanWrite;

        public override long Length => _stream.Length;

        public override long Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        protected override void Dispose(bool disposing)
        {
            _ms.Dispose();
            _fs?.Dispose();
            FsUtils.TryDeleteFile(_filePath);
        }

        private void CheckOverflow()
        {
            if (_isOverflow)
                return;

            if (Length < _maxSizeInBytes)
                return;

            _isOverflow = true;
            _fs = new FileStream(_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            _ms.Position = 0;
            // Copying leaves the file position at the end of the copied data, so writing continues
            // there whatever the memory position was.
            _ms.CopyTo(_fs);
            _stream = _fs;
        }
    }
}
