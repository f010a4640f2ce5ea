using System;
using System.Text;
using System.IO;
using System.Web;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Read-only pass-through over the request body. It rewrites a misspelled "filenam_=" parameter
	/// in Content-Disposition lines to "filename=" as bytes flow by.
	/// </summary>
	internal sealed class FileFilterStream : Stream
	{
		private bool inheader;
		private int _pos;
		/// <summary>
		/// The leading newline anchors the match to the start of a header line.
		/// </summary>
		private readonly byte[] _contentDispositionBytes = Encoding.ASCII.GetBytes("\nContent-Disposition:");
		private Stream _originalStream;

		public FileFilterStream(Stream source)
		{
			this._originalStream = source;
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
			get { return this._originalStream.Length; }
		}

		public override long Position
		{
			get { return this._originalStream.Position; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// MinValue means no rewrite is pending. Otherwise it holds the absolute stream offset of
		/// the match.
		/// </summary>
		private long charOffset = long.MinValue;

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Bytes are patched in place within this read. The returned count is never changed.
			int read = count = _originalStream.Read(buffer, offset, count);
			int i = 0;

			// The previous buffer ended inside a header line, so this buffer's leading bytes
			// finish that line before normal scanning.
			if (inheader)
			{
				inheader = false;
				_pos = 0;
				i = ProcessContentDispositionHeader(buffer, i, count);
			}

			while (i < count)
			{
				// _pos carries across reads, so a header name split between buffers is still
				// recognised.
				if (buffer[i] == _contentDispositionBytes[_pos])
					_pos++;
				else if (buffer[i] == '\n')
					_pos = 0;

				++i;
				if (_pos == _contentDispositionBytes.Length)
				{
					i = ProcessContentDispositionHeader(buffer, i, count);
					_pos = 0;
				}
			}

			return read;
		}

		/// <summary>
		/// Scans from i to the end of the header line and returns the index of the newline, or
		/// count if the line continues past this buffer.
		/// </summary>
		private int ProcessContentDispositionHeader(byte[] buffer, int i, int count)
		{
			int start = i;
			int end = start;

			for (; end < count; ++end)
			{
				if (buffer[end] == '\n')
					break;
			}

			string tail = string.Empty;
			// The line is cut off, so up to 16 bytes are peeked from the source and the position
			// restored. The match can then be found across the buffer edge.
			if (end == count)
			{
				inheader = true;
				long saved = _originalStream.Position;
				byte[] tmp = new byte[16];
				_originalStream.Read(tmp, 0, tmp.Length);
				_originalStream.Position = saved;

				tail = Encoding.ASCII.GetString(tmp, 0, tmp.Length);
			}

			string str = Encoding.ASCII.GetString(buffer, start, end - start);
			if (!string.IsNullOrEmpty(tail))
				str += tail;

			// j is where "filenam_=\"" starts in the line. Its '_' sits 7 characters in.
			int j = System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(str, "filenam_=\"", 0, System.Globalization.CompareOptions.IgnoreCase);
			if (j != -1)
				charOffset = _originalStream.Position - count + i + j;

			// The '_' position relative to this buffer. For example, with charOffset 1000,
			// Position 1200 and count 300, the index is 1000-1200+300+7 = 107.
			long previewOffset = charOffset - _originalStream.Position + count + 7;

			// Patched only when the byte lies in this buffer. Otherwise the offset stays pending
			// for a later read.
			if (previewOffset >= 0 && previewOffset < count)
			{
				buffer[previewOffset] = (byte)'e';
				charOffset = long.MinValue;
			}

			return end;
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
			this._originalStream.Close();
		}

		public override void Flush()
		{
			this._originalStream.Flush();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Installs the filter only on POSTs whose client sent x-preprocess-required: true. The
		/// type check keeps a second call from wrapping it twice.
		/// </summary>
		public static void PreprocessRequest(HttpRequest request)
		{
			if (string.Compare(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(request.Headers["x-preprocess-required"], "true", StringComparison.OrdinalIgnoreCase) == 0 &&
				!(request.Filter is FileFilterStream))
			{
				request.Filter = new FileFilterStream(request.Filter);
			}
		}
	}
}
