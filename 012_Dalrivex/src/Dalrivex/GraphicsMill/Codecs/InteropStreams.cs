/*
 * Exposes a managed Stream to native code as a COM IStream. StreamWrapper implements IStream by
 * forwarding reads, writes, seeks, size changes, flushes and size queries to the wrapped stream.
 * Cloning, region locking and revert throw COMException with E_NOTIMPL. NetToComStreamAdapter owns
 * one StreamWrapper and creates its IUnknown pointer on the first read of ComStreamInterface. It
 * caches that pointer and releases it on Dispose or finalization. Most members end with
 * GC.KeepAlive(this), so the object stays reachable until the work on its state has finished.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Wrapper around .NET Stream implementation. Not usable in managed code.
    /// </summary>
    internal sealed class StreamWrapper : IStream, IDisposable
    {
        #region Fields
        
        /// <summary>
        /// HRESULT placed in the COMException thrown by each IStream member this wrapper does not
        /// support.
        /// </summary>
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// Internal stream
        /// </summary>
        Stream m_pStream;
        #endregion

        #region Contructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stream">stream to wrap</param>
        public StreamWrapper(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // The stream is rewound so native readers start at offset zero. A stream that cannot
            // seek throws NotSupportedException, which is swallowed so it is still accepted at its
            // current position.
            try
            {
                stream.Seek(0L, SeekOrigin.Begin);
            }
            catch (ObjectDisposedException)
            {
                string strParam = "stream"; 
                // A stream that is already disposed is reported against the "stream" parameter
                // with the library's closed-stream message instead of the stream's own exception.
                throw new ObjectDisposedException(
                    ExceptionMessages.STREAM_CLOSED, strParam);
            }
            catch (NotSupportedException)
            {
            }

            m_pStream = stream;
        }

        #endregion

        #region IDispose
        /// <summary>
        /// Dispose-like function
        /// </summary>
        /// <param name="disposing">disposing or not</param>
        protected void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The Dispose(bool) overload has an empty body, so the wrapped stream is not closed
            // here and stays with whoever passed it in.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion

        #region IStream Members

        public void Clone(out IStream ppstm)
        {
            throw new COMException("Clone is not supported.", E_NOTIMPL);
        }

        /// <summary>
        /// Copies up to cb bytes from the current position to another stream.
        /// </summary>
        public void CopyTo(IStream pstm, Int64 cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            // Copies in chunks of at most 81920 bytes until cb bytes have moved or the source
            // returns zero. For example, cb = 200000 gives reads of 81920, 81920 and 36160 bytes.
            byte[] buffer = new byte[81920];
            long total = 0;
            while (total < cb)
            {
                // The Math.Min result never exceeds the buffer length, so the cast to int cannot
                // overflow even when cb is large.
                int read = m_pStream.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - total));
                if (read <= 0)
                    break;
                pstm.Write(buffer, read, IntPtr.Zero);
                total += read;
            }
            // Both out counts receive the same running total as 64-bit values, and only when their
            // pointers are non-null.
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt64(pcbRead, total);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt64(pcbWritten, total);
        }

        /// <summary>
        /// grfCommitFlags is ignored; committing only flushes the wrapped stream.
        /// </summary>
        public void Commit(Int32 grfCommitFlags)
        {
            m_pStream.Flush();
            GC.KeepAlive(this);
        }

        public void LockRegion(Int64 libOffset, Int64 cb, Int32 dwLockType)
        {
            throw new COMException("LockRegion is not supported.", E_NOTIMPL);
        }

        public unsafe void Read([Out] byte[] pv, Int32 cb, IntPtr pcbRead)
        {
            // When pcbRead is non-null, the number of bytes the stream returned, which may be less
            // than cb, is written there as a 32-bit value. An unreadable stream throws
            // NotSupportedException.
            if (m_pStream.CanRead)
            {
                if(pcbRead.ToPointer() !=null)
                    {
                    Int32 countRead = m_pStream.Read(pv, 0, cb);
                    *(Int32*)pcbRead.ToPointer() = countRead;
                    GC.KeepAlive(this);
                }
                else
                {
                    m_pStream.Read(pv, 0, cb);
                    GC.KeepAlive(this);
                }
            }
            else
            {
                throw new NotSupportedException(
                    ExceptionMessages.STREAM_NOT_READABLE);
            }
        }

        public void Revert()
        {
            throw new COMException("Revert is not supported.", E_NOTIMPL);
        }

        public unsafe void Seek(Int64 dlibMove, Int32 dwOrigin, IntPtr plibNewPosition)
        {
            // The CanSeek check comes before origin validation, so a non-seekable stream reports
            // NotSupportedException even for a bad dwOrigin.
            if (m_pStream.CanSeek)
            {
                SeekOrigin origin;
                // Maps dwOrigin 0, 1 and 2 to Begin, Current and End; any other value throws
                // ArgumentException.
                switch (dwOrigin)
                {
                    case 0:
                        origin = System.IO.SeekOrigin.Begin;
                        break;
                    case 1:
                        origin = System.IO.SeekOrigin.Current;
                        break;
                    case 2:
                        origin = System.IO.SeekOrigin.End;
                        break;
                    default:
                        throw new ArgumentException("origin");
                }

                // The resulting absolute position is stored as a 64-bit value only when the caller
                // supplied a place for it.
                if (plibNewPosition != IntPtr.Zero)
                {
                    Int64 newPos = m_pStream.Seek(dlibMove, origin);
                    *(Int64*)plibNewPosition.ToPointer() = newPos;
                    GC.KeepAlive(this);
                }
                else
                {
                    m_pStream.Seek(dlibMove, origin);
                    GC.KeepAlive(this);
                }
                
            }
            else
            {
                throw new NotSupportedException(
                    ExceptionMessages.STREAM_NOT_SEEKABLE);
            }
        }

        public void SetSize(Int64 libNewSize)
        {
            // Any exception from SetLength, such as on a read-only or non-seekable stream,
            // propagates to the caller.
            m_pStream.SetLength(libNewSize);
            GC.KeepAlive(this);
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, Int32 grfStatFlag)
        {
            // Only cbSize, taken from Length, and type are set; the other STATSTG fields keep
            // their defaults, and grfStatFlag is ignored.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            pstatstg.cbSize = m_pStream.Length;
            pstatstg.type = 2;
            GC.KeepAlive(this);
        }

        public void UnlockRegion(Int64 libOffset, Int64 cb, Int32 dwLockType)
        {
            throw new COMException("UnlockRegion is not supported.", E_NOTIMPL);
        }

        public unsafe void Write(byte[] pv, Int32 cb, IntPtr pcbWritten)
        {
            if (m_pStream.CanWrite)
            {
                m_pStream.Write(pv, 0, cb);
                // The count reported back is cb itself once Stream.Write returns without throwing.
                if (pcbWritten != IntPtr.Zero)
                {
                    *(Int32*)pcbWritten.ToPointer() = cb;
                }
                GC.KeepAlive(this);
            }
            else
            {
                throw new NotSupportedException(
                    ExceptionMessages.STREAM_NOT_WRITABLE);
            }
        }

        #endregion
    }

    /// <summary>
    /// Uses to wrap .NET stream into native IStream.
    /// </summary>
    internal sealed class NetToComStreamAdapter : IDisposable
    {
        private StreamWrapper _netStreamWrapper;
        private Stream _stream;
        /// <summary>
        /// Cached IUnknown pointer for the wrapper. It stays zero until ComStreamInterface is first
        /// read, and the one reference it holds is released during disposal.
        /// </summary>
        private IntPtr _piComStream = IntPtr.Zero;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="stream">Stream to adapt.</param>
        public NetToComStreamAdapter(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _stream = stream;
            // The StreamWrapper constructor rewinds the stream, so a seekable stream starts at
            // position zero once this returns.
            _netStreamWrapper = new StreamWrapper(stream);
        }

        ~NetToComStreamAdapter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposable function
        /// </summary>
        /// <param name="explicitDisposing">explicit disposing or not</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)]bool explicitDisposing)
        {
            // Both paths end in HandleFinalizer; the explicit path only adds a KeepAlive
            // afterwards.
            if (explicitDisposing)
            {
                HandleDisposing();
            }
            else
            {
                HandleFinalizer();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        private void HandleDisposing()
        {
            HandleFinalizer();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Handles finalization.
        /// </summary>
        private void HandleFinalizer()
        {
            // Each field is cleared after it is released, so a second Dispose or a later finalizer
            // run does nothing.
            if (_netStreamWrapper != null)
            {
                _netStreamWrapper.Dispose();
                _netStreamWrapper = null;
            }

            if (_piComStream != IntPtr.Zero)
            {                
                // Drops the reference obtained from GetIUnknownForObject in ComStreamInterface.
                Marshal.Release(_piComStream);
                _piComStream = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets pointer to COM interface for the stream.
        /// </summary>
        unsafe public IUnknown* ComStreamInterface
        {
            get
            {
                // GetIUnknownForObject returns a pointer that already holds a reference. Caching
                // it means repeated reads return the same pointer without adding references, and
                // callers do not own one.
                if (_piComStream == IntPtr.Zero)
                {
                    IntPtr iUnknown = Marshal.GetIUnknownForObject(_netStreamWrapper);
                    _piComStream = iUnknown;
                }

                void* ret = _piComStream.ToPointer();
                GC.KeepAlive(this);

                return (IUnknown*)ret;
            }
        }

        /// <summary>
        /// Gets a stream this class wraps.
        /// </summary>
        public Stream Stream
        {
            get
            {
                return _stream;
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

    }
}
