/*
 * Serializes access to an object with a single-count semaphore that one thread at a time may hold.
 * Lock waits for it for up to Timeout milliseconds and records the caller's thread hash code;
 * Unlock clears that record and releases. Both do nothing when locking is disabled or when the
 * handle holds the -1 sentinel. The handle also holds the sentinel once Dispose(bool) has closed
 * it.
 */
namespace Dalrivex.GraphicsMill 
{
    public partial class LockableObject 
    {

        protected internal virtual unsafe void Dispose(bool disposing)
        {
            if (this.m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                Module1.CloseHandle(m_hSemaphore);
                m_hSemaphore = new System.IntPtr(-1).ToPointer();
            }
        }

        public virtual unsafe void Lock()
        {
            if (m_bLockingEnabled && m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                // If the holding thread called Lock a second time it would wait on itself forever,
                // so that case throws ObjectLockedException instead.
                if (Locked && m_intLockedThreadId == System.Threading.Thread.CurrentThread.GetHashCode())
                {
                    throw new ObjectLockedException();
                }
                // Timeout is cast to uint, so the default -1 becomes 0xFFFFFFFF, the Win32
                // infinite wait. 0x102 is the WAIT_TIMEOUT result.
                if (Module1.WaitForSingleObject(m_hSemaphore, (uint)m_intTimeout) != (uint)0x102)
                {
                    m_intLockedThreadId = System.Threading.Thread.CurrentThread.GetHashCode();
                }
                else
                {
                    throw new System.TimeoutException();
                }
            }
        }

        public virtual unsafe void Unlock()
        {
            if (m_bLockingEnabled && m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                m_intLockedThreadId = -1;
                Module1.ReleaseSemaphore(m_hSemaphore, 1, null);
            }
        }

        public virtual bool Locked
        {
            get
            {
                // The id is -1 whenever no thread holds the lock.
                return m_intLockedThreadId > -1;
            }
        }

        public virtual int Timeout
        {
            get
            {
                return m_intTimeout;
            }
            set
            {
                m_intTimeout = value;
            }
        }

        public bool IsDisposed
        {
            get
            {
                // After Dispose the handle is the sentinel, so this Lock is a no-op and the flag
                // can still be read.
                Lock();
                bool retValue;
                try
                {
                    retValue = _IsDisposed;
                }
                finally
                {
                    Unlock();
                }
                return retValue;
            }
        }

        internal bool LockingEnabled
        {
            get
            {
                return m_bLockingEnabled;
            }
            set
            {
                m_bLockingEnabled = value;
            }
        }

        protected internal bool _IsDisposed
        {
            get
            {
                return m_bDisposed;
            }
        }
    }
}
