/*
 * Creates and releases the native semaphore that LockableObject's Lock and Unlock wait on and
 * release. The constructor first sets the handle to the -1 sentinel and then replaces it with a
 * semaphore whose initial and maximum count are both 1. It throws UnexpectedException if creation
 * returns a null handle. Dispose closes the handle through the virtual Dispose(true) and only then
 * sets the disposed flag.
 */
namespace Dalrivex.GraphicsMill
{
    public partial class LockableObject : ILockable, System.IDisposable
    {

        protected unsafe LockableObject()
        {
            m_intTimeout = -1;
            m_hSemaphore = new System.IntPtr(-1).ToPointer();
            m_bLockingEnabled = true;
            m_intLockedThreadId = -1;
            GraphicsMillLibraryModule.GetInstance();
            m_hSemaphore = Module1.CreateSemaphoreW(0, 1, 1, 0);
            if (m_hSemaphore == System.IntPtr.Zero.ToPointer())
            {
                throw new UnexpectedException("Unable to create synchronization object.");
            }
        }        

        /// <summary>
        /// Closes the native semaphore and marks the object disposed.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            m_bDisposed = true;
            System.GC.SuppressFinalize(this);
        }

        private protected bool m_bDisposed;

        private protected unsafe void* m_hSemaphore;

        private protected bool m_bLockingEnabled;

        private protected int m_intTimeout;

        private protected int m_intLockedThreadId;
    }
}
