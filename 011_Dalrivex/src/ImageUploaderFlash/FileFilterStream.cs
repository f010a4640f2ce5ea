/*
 * Wraps a request input stream and rewrites each multipart header line beginning with
 * Content-Disposition, turning a quoted filenam_=" parameter into filename=" as bytes pass through
 * Read. Read scans each buffer for the header, keeping the partial match in _pos across calls.
 * ProcessContentDispositionHeader then locates the parameter and patches it in place. When a
 * header line or the patched byte falls past the end of a buffer, inheader and charOffset carry
 * the work into the next Read. PreprocessRequest installs the wrapper as the request filter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Fixes obsolete Filename parameter in multipart HTTP-requests.
    /// </summary>
    internal sealed class FileFilterStream : Stream
    {
        private readonly byte[] _contentDispositionBytes = Encoding.ASCII.GetBytes("\nContent-Disposition:");
        /// <summary>
        /// Absolute stream position where the parameter text starts; long.MinValue means no patch
        /// is pending, so a match near a buffer end can be applied in the next Read.
        /// </summary>
        private long charOffset = long.MinValue;
        /// <summary>
        /// Count of pattern bytes matched so far, kept between reads so a header split across
        /// buffers is still found.
        /// </summary>
        private int _pos;

        /// <summary>
        /// Set when a header line ran to the end of the buffer, so the next Read resumes that line
        /// from index 0.
        /// </summary>
        private bool inheader;
        private Stream _originalStream;

        public FileFilterStream(Stream source)
        {
            _originalStream = source;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return _originalStream.Length; }
        }

        public override long Position
        {
            get { return _originalStream.Position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // From here count is the number of bytes actually read, so every scan stays within
            // valid data.
            var result = count = _originalStream.Read(buffer, offset, count); //playing with count is not good, but works

            var i = 0;
            if (inheader)
            {
                inheader = false;
                _pos = 0;
                i = ProcessContentDispositionHeader(buffer, i, count);
            }

            //find Content-Disposition header
            while (i < count)
            {
                if (buffer[i] == _contentDispositionBytes[_pos])
                    _pos++;
                else
                    _pos = buffer[i] == (byte) '\n' ? 1 : 0;

                i++;
                if (_pos == _contentDispositionBytes.Length) //it means that string is found
                {
                    // Returns the index of the line's newline, so scanning resumes after the
                    // header line.
                    i = ProcessContentDispositionHeader(buffer, i, count);
                    _pos = 0;
                }
            }

            return result;
        }

        private int ProcessContentDispositionHeader(byte[] buffer, int i, int count)
        {
            int startPos = i, endPos = i;
            while (endPos < count)
            {
                if (buffer[endPos] == (byte) '\n')
                    break;
                else
                    endPos++;
            }

            string second = string.Empty;
            // The line has no newline in this buffer, so 16 bytes are peeked from the source and
            // the position restored, letting a parameter split across buffers still match.
            if (endPos == count) //i.e. header is not in the end of a buffer
            {
                inheader = true;
                var pos = _originalStream.Position;
                var buf = new byte[16];
                _originalStream.Read(buf, 0, buf.Length);
                _originalStream.Position = pos;
                second = Encoding.ASCII.GetString(buf, 0, buf.Length);
            }

            var text = Encoding.ASCII.GetString(buffer, startPos, endPos - startPos);
            if (!string.IsNullOrEmpty(second))
                text += second;

            // The search ignores case.
            var idx = CultureInfo.InvariantCulture.CompareInfo.IndexOf(text, @"filenam_=""", 0, CompareOptions.IgnoreCase);

            if (idx != -1)
            {
                // Position minus count is the stream offset of buffer index 0.
                charOffset = _originalStream.Position - count + i + idx;

            }


            // Maps the stored position back into this buffer, plus 7 for the underscore. E.g.
            // count 100, Position 1100, i 40, idx 10: charOffset 1050, d 57, which is 40+10+7.
            var d = charOffset - _originalStream.Position + count + 7;
            if (d >= 0 && d < count)
            {
                buffer[d] = (byte) 'e';
                charOffset = long.MinValue;
            }

            return endPos;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
            _originalStream.Close();
        }

        public override void Flush()
        {
            _originalStream.Flush();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public static void PreprocessRequest(HttpRequest request)
        {
            // The type check keeps a second call from wrapping the filter twice.
            if (string.Compare(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(request.Headers["x-preprocess-required"], "true", StringComparison.OrdinalIgnoreCase) == 0 &&
                    !(request.Filter is FileFilterStream))
                request.Filter = new FileFilterStream(request.Filter);
        }
    }
}
