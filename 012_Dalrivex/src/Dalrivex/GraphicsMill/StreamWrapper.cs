/*
 * Adapts a .NET Stream to the COM IStream interface so that native code can read, write and seek
 * it. Each IStream call maps onto the matching Stream call. Optional result counts are written
 * through raw pointers, and only when the caller passes a non-zero pointer. LockRegion, Revert and
 * UnlockRegion are not supported and throw.
 */
using System;
using System.Runtime;
using System.IO;
using Dalrivex.GraphicsMill.Codecs;
using System.Runtime.InteropServices.ComTypes;

namespace Dalrivex.GraphicsMill
{
	public partial class StreamWrapper : IStream
	{
		// Private: Fields

		private Stream m_pStream;

		// Public: Constructor

		public StreamWrapper(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			try
			{
				// Rewinds to position 0. A closed stream is rejected, while a non-seekable
				// stream's NotSupportedException is ignored, so such a stream is used from its
				// current position.
				stream.Seek((long)0, SeekOrigin.Begin);
			}
			catch (ObjectDisposedException e)
			{
				{
					throw new ArgumentException("Stream has been closed.", "stream");
				}
			}
			catch (NotSupportedException e)
			{
			}
			this.m_pStream = stream;

		}

		// Public: Methods

		public virtual void Commit(int grfCommitFlags)
		{
			this.m_pStream.Flush();
		}
		public virtual unsafe void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			int intBytesRead;
			int intBytesWritten;
			long lngTotalRead;
			long lngTotalWritten;
			byte[] Buffer;

			intBytesRead = 0;
			intBytesWritten = 0;
			lngTotalRead = 0;
			lngTotalWritten = 0;
			Buffer = null;
			if (pstm == null)
			{
				throw new ArgumentNullException("pstm");
			}
			intBytesRead = 0;
			// A bounded buffer, refilled until cb bytes are copied or the stream ends, since cb
			// may mean "everything" and one Read may return fewer bytes than asked.
			Buffer = new byte[81920];
			IntPtr pcbWrite;
			// Points at the local intBytesWritten, so each pstm.Write reports its count there and
			// the loop adds it to lngTotalWritten.
			pcbWrite = new System.IntPtr(&intBytesWritten);
			while (lngTotalRead < cb)
			{
				// Each read asks for at most the buffer size or the bytes still owed: with cb =
				// 100000, the first read asks for 81920 and the second for 18080.
				intBytesRead = this.m_pStream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, cb - lngTotalRead));
				if (intBytesRead <= 0)
				{
					break;
				}
				pstm.Write(Buffer, intBytesRead, pcbWrite);
				lngTotalRead += intBytesRead;
				lngTotalWritten += *((int*)pcbWrite.ToPointer());
			}
			// Both totals are written as 64-bit values, unlike Read and Write, which write 32-bit
			// counts.
			if (pcbRead != System.IntPtr.Zero)
			{
				*((long*)(pcbRead).ToPointer()) = lngTotalRead;
			}
			if (pcbWritten != System.IntPtr.Zero)
			{
				*((long*)pcbWritten.ToPointer()) = lngTotalWritten;
			}
		}
		public virtual void LockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new System.NotImplementedException("The method is not implemented");
		}
		public virtual unsafe void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			if (this.m_pStream.CanRead)
			{
				// A null pcbRead means the caller does not want the count; Stream.Read may return
				// fewer than cb bytes.
				if (pcbRead.ToPointer() != null)
				{
					*((int*)(pcbRead).ToPointer()) = this.m_pStream.Read(pv, 0, cb);
				}
				else
				{
					this.m_pStream.Read(pv, 0, cb);
				}
			}
			else
			{
				throw new System.NotSupportedException("Read method is not supported in the given stream type.");
			}
		}
		public virtual void Revert()
		{
			throw new System.NotImplementedException("The method is not implemented");
		}
		public virtual unsafe void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			if (this.m_pStream.CanSeek)
			{
				System.IO.SeekOrigin eOrigin;

				// The COM origin codes 0, 1 and 2 map to Begin, Current and End; any other value
				// throws.
				switch ((int)dwOrigin)
				{
					case 0:
						eOrigin = System.IO.SeekOrigin.Begin;
						break;
					case 1:
						eOrigin = System.IO.SeekOrigin.Current;
						break;
					case 2:
						eOrigin = System.IO.SeekOrigin.End;
						break;
					default:
						throw new System.ArgumentException("dwOrigin has unappropriated value.", "dwOrigin");
				}
				if (plibNewPosition != System.IntPtr.Zero)
				{
					*((long*)plibNewPosition.ToPointer()) = this.m_pStream.Seek(dlibMove, eOrigin);
				}
				else
				{
					this.m_pStream.Seek(dlibMove, eOrigin);
				}
			}
			else
			{
				throw new System.NotSupportedException("Seek method is not supported in the given stream type.");
			}
		}
		public virtual void SetSize(long libNewSize)
		{
			// Delegates directly to the stream, which throws if the stream does not support
			// resizing.
			this.m_pStream.SetLength(libNewSize);
		}
		public virtual void UnlockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new System.NotImplementedException("The method is not implemented");
		}
		public virtual unsafe void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			if (this.m_pStream.CanWrite)
			{
				this.m_pStream.Write(pv, 0, cb);
				// Reports cb as written, because Stream.Write either writes every byte or throws.
				if (pcbWritten != System.IntPtr.Zero)
				{
					*((int*)(pcbWritten).ToPointer()) = cb;
				}
			}
			else
			{
				throw new System.NotSupportedException("Write method is not supported in the given stream type!");
			}
		}
	}
}
