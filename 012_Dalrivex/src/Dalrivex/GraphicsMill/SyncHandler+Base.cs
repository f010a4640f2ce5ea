/*
 * Runs work on a worker Thread object and republishes that thread's lifecycle to its own
 * subscribers. The constructor creates a single-count semaphore for Lock and Unlock and connects
 * each of the thread's eight events to a handler here. Each handler calls a virtual On* method,
 * which raises the matching public event with this object as the sender. Priority and
 * SynchronizationMode are stored here and copied onto the thread when it reports Starting.
 * Progress is rescaled onto 0..200, and in Sync mode the work's exception is rethrown after the
 * Stopped handlers have run.
 */
using System.Threading;
using System;

namespace Dalrivex.GraphicsMill
{

    public partial class SyncHandler : ISyncHandler
    {

        /// <summary>
        /// Maps progress within operation m_intCurrentOperationNumber (counted from 0) of
        /// m_intOperationCount onto one 0..200 scale. For example, with 2 operations, operation 1
        /// at Current 50 of Maximum 100 gives (0.5 + 1) * (200 / 2) = 150, which is reported as 150
        /// of 200. The ceiling makes the value whole, and the clamp keeps it between 0 and 200.
        /// </summary>
        protected internal void OnThreadProgressHandler(object sender, ProgressEventArgs e)
        {
            if (e != null)
            {
                double d;
                int j;
                int i;
                d = ((double)e.Current / (double)e.Maximum+m_intCurrentOperationNumber) * ((double)200 / (double)m_intOperationCount);

                i = (int)Math.Ceiling(d);

                j = i < 200 ? i : 200;

                OnThreadProgress(j < 0 ? 0 : j, 200);
            }
            else
            {
                // A null argument is reported as 0 of 0 instead of being read.
                OnThreadProgress(0, 0);
            }
        }

        /// <summary>
        /// These adapters drop the thread's sender and arguments, keeping only the Exception for
        /// the two stop events. They then call the overridable On* methods, so a derived class can
        /// act at each stage without subscribing to the thread itself.
        /// </summary>
        protected internal void OnThreadAbortHander(object sender, EventArgs e)
        {
            OnThreadAbort();
        }

        protected internal void OnThreadPauseHandler(object sender, EventArgs e)
        {
            OnThreadPause();
        }

        protected internal void OnThreadContinueHandler(object sender, EventArgs e)
        {
            OnThreadContinue();
        }

        protected internal void OnThreadStartingHandler(object sender, EventArgs e)
        {
            OnThreadStarting();
        }

        protected internal void OnThreadStartedHandler(object sender, EventArgs e)
        {
            OnThreadStarted();
        }

        protected internal void OnThreadStoppedHandler(object sender, ErrorEventArgs e)
        {
            OnThreadStopped(e.Exception);
        }

        protected internal void OnThreadStoppingHandler(object sender, ErrorEventArgs e)
        {
            OnThreadStopping(e.Exception);
        }

        /// <summary>
        /// Body handed to the worker thread in the constructor; it forwards to the virtual
        /// ThreadProc.
        /// </summary>
        protected internal void ThreadProcHandler()
        {
            ThreadProc();
        }

        /// <summary>
        /// Raises Progress with this object as the sender and a new ProgressEventArgs built from
        /// the rescaled values.
        /// </summary>
        protected internal virtual void OnThreadProgress(int cur, int max)
        {
            raise_Progress(this, new ProgressEventArgs(cur, max));
        }

        protected internal virtual void OnThreadAbort()
        {
            raise_Aborted(this, EventArgs.Empty);
        }

        protected internal virtual void OnThreadPause()
        {
            raise_Paused(this, EventArgs.Empty);
        }

        protected internal virtual void OnThreadContinue()
        {
            raise_Continued(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starting is raised before the stored mode and priority are copied to the thread. The
        /// copied values are therefore the ones in place after the Starting handlers return, so a
        /// handler's change to Priority or SynchronizationMode is included.
        /// </summary>
        protected internal virtual void OnThreadStarting()
        {
            raise_Starting(this, EventArgs.Empty);
            m_pThread.SynchronizationMode = m_enSynchronizationMode;
            m_pThread.Priority = m_enPriority;
        }

        protected internal virtual void OnThreadStarted()
        {
            raise_Started(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stopped handlers run first. The finally then calls ReturnEvents on the thread and, in
        /// Sync mode with ExceptionThrowEnabled set, throws the exception passed in; with a null
        /// exception nothing is thrown. Because this throw sits in a finally, it replaces any
        /// exception that a Stopped handler threw.
        /// </summary>
        protected internal virtual void OnThreadStopped(Exception exception)
        {
            try
            {
                raise_Stopped(this, new ErrorEventArgs(exception));
            }
            finally
            {
                m_pThread.ReturnEvents();
                if ((m_pThread.SynchronizationMode == SynchronizationMode.Sync) && m_bThrowException && (exception != null))
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Raised with the exception reported by the thread, which may be null.
        /// </summary>
        protected internal virtual void OnThreadStopping(Exception exception)
        {
            raise_Stopping(this, new ErrorEventArgs(exception));
        }

        /// <summary>
        /// The base work is only the reset hook, which is empty in this class. The worker thread
        /// runs whatever override of ThreadProc is in place.
        /// </summary>
        protected internal virtual void ThreadProc()
        {
            _ResetThreadRuntimeData();
        }

        /// <summary>
        /// Starts the worker; priority and mode are applied when the thread raises Starting back
        /// through OnThreadStarting.
        /// </summary>
        protected internal void StartThread()
        {
            m_pThread.Start();
        }

        private protected bool m_bDisposed;

        /// <summary>
        /// Hash code of the thread that holds the lock, or -1 when no thread holds it.
        /// </summary>
        private protected int m_intLockedThreadId;

        /// <summary>
        /// Defaults are set before any native call: Timeout -1 (a wait without limit), exceptions
        /// rethrown, Normal priority, Sync mode, and a single operation for progress scaling.
        /// </summary>
        protected internal unsafe SyncHandler()
        {
            this.m_intTimeout = -1;
            this.m_hSemaphore = new System.IntPtr(-1).ToPointer();
            this.m_bThrowException = true;
            this.m_enPriority = ThreadPriority.Normal;
            this.m_enSynchronizationMode = SynchronizationMode.Sync;
            this.m_intOperationCount = 1;
            this.m_intLockedThreadId = -1;
            GraphicsMillLibraryModule.GetInstance();
            // An initial and maximum count of 1 makes a binary semaphore. A null handle means
            // creation failed, and the constructor throws.
            this.m_hSemaphore = Module1.CreateSemaphoreW(0, 1, 1, 0);
            if (this.m_hSemaphore == System.IntPtr.Zero.ToPointer())
            {
                throw new UnexpectedException("Unable to create synchronization object.");
            }
            // The worker is created with ThreadProcHandler as its body, and each of its events is
            // subscribed to the matching handler here.
            this.m_pThread = new Thread(new ThreadStart(this.ThreadProcHandler));
            this.m_pThread.Starting += new EventHandler(this.OnThreadStartingHandler);
            this.m_pThread.Started += new EventHandler(this.OnThreadStartedHandler);
            this.m_pThread.Stopping += new StopEventHandler(this.OnThreadStoppingHandler);
            this.m_pThread.Stopped += new StopEventHandler(this.OnThreadStoppedHandler);
            this.m_pThread.Progress += new ProgressEventHandler(this.OnThreadProgressHandler);
            this.m_pThread.Paused += new EventHandler(this.OnThreadPauseHandler);
            this.m_pThread.Continued += new EventHandler(this.OnThreadContinueHandler);
            this.m_pThread.Aborted += new EventHandler(this.OnThreadAbortHander);
        }

        /// <summary>
        /// The worker thread is disposed only when disposing is true. The semaphore is closed in
        /// either case, and the handle is reset to the -1 sentinel, so a second call skips
        /// CloseHandle.
        /// </summary>
        protected internal virtual unsafe void Dispose(bool disposing)
        {
            if ((disposing && (m_pThread != null)))
            {
                m_pThread.Dispose();
            }
            if (m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                Module1.CloseHandle(m_hSemaphore);
                m_hSemaphore = new System.IntPtr(-1).ToPointer();
            }
        }

        /// <summary>
        /// Same protocol as LockableObject.Lock but without the enabled flag. It rejects a repeat
        /// Lock from the holding thread and waits up to Timeout milliseconds, where -1 casts to the
        /// Win32 infinite wait. It throws TimeoutException on the 0x102 WAIT_TIMEOUT result.
        /// </summary>
        public virtual unsafe void Lock()
        {
            if (m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                if (Locked && m_intLockedThreadId == System.Threading.Thread.CurrentThread.GetHashCode())
                {
                    throw new ObjectLockedException();
                }
                if (Module1.WaitForSingleObject(m_hSemaphore, (uint)m_intTimeout) != (uint)0x102)
                {
                    m_intLockedThreadId = System.Threading.Thread.CurrentThread.GetHashCode();
                }
                else
                {
                    throw new TimeoutException();
                }
            }
        }

        /// <summary>
        /// The owner is cleared before the release. Cleared afterwards, it could erase the id of a
        /// thread that acquired the semaphore in between.
        /// </summary>
        public virtual unsafe void Unlock()
        {
            if (m_hSemaphore != new System.IntPtr(-1).ToPointer())
            {
                m_intLockedThreadId = -1;
                Module1.ReleaseSemaphore(m_hSemaphore, 1, 0);
            }
        }

        /// <summary>
        /// Equivalent to m_intLockedThreadId &gt; -1; the two constant comparisons are simply false
        /// and true.
        /// </summary>
        public virtual bool Locked
        {
            get
            {
                return m_intLockedThreadId <= -1 ? 0 != 0 : 0 == 0;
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

        /// <summary>
        /// Completed, Abort, Pause, Continue, WaitForCompletion and _Exception forward straight to
        /// the worker thread without taking the lock.
        /// </summary>
        public virtual bool Completed
        {
            get
            {
                return m_pThread.Completed;
            }
        }

        public virtual ThreadPriority Priority
        {
            get
            {
                return m_enPriority;
            }
            set
            {
                m_enPriority = value;
            }
        }

        /// <summary>
        /// Only Sync is accepted; any other value throws NotImplementedException before the field
        /// changes. The stored value reaches the thread only the next time it raises Starting.
        /// </summary>
        public virtual SynchronizationMode SynchronizationMode
        {
            get
            {
                return m_enSynchronizationMode;
            }
            set
            {
                if (value != SynchronizationMode.Sync){
                    throw new NotImplementedException("Please, contact support@vendor.example if you are using async mode.");
                }
                m_enSynchronizationMode = value;
            }
        }

        /// <summary>
        /// Read in OnThreadStopped. When false, the work's exception is only passed to Stopped
        /// handlers and is not thrown.
        /// </summary>
        public virtual bool ExceptionThrowEnabled
        {
            get
            {
                return m_bThrowException;
            }
            set
            {
                m_bThrowException = value;
            }
        }

        public virtual void Abort()
        {
            m_pThread.Abort();
        }

        public virtual void Pause()
        {
            m_pThread.Pause();
        }

        public virtual void Continue()
        {
            m_pThread.Continue();
        }

        public virtual void WaitForCompletion()
        {
            m_pThread.WaitForCompletion();
        }

        /// <summary>
        /// The exception held by the worker thread, read without locking.
        /// </summary>
        internal System.Exception _Exception
        {
            get
            {
                return m_pThread.Exception;
            }
        }

        /// <summary>
        /// Empty here; ThreadProc calls it before anything else.
        /// </summary>
        internal virtual void _ResetThreadRuntimeData()
        {
        }

        /// <summary>
        /// Wait limit in milliseconds passed to WaitForSingleObject; -1 waits without limit.
        /// </summary>
        private protected int m_intTimeout;

        /// <summary>
        /// Semaphore handle, or the -1 sentinel when none is open.
        /// </summary>
        private protected unsafe void* m_hSemaphore;

        private protected Thread m_pThread;
        private protected bool m_bThrowException;
        private protected ThreadPriority m_enPriority;
        private protected SynchronizationMode m_enSynchronizationMode;
        /// <summary>
        /// The 0..200 progress range is split into m_intOperationCount equal parts, and
        /// m_intCurrentOperationNumber selects the part the current progress falls in.
        /// </summary>
        private protected int m_intOperationCount;
        private protected int m_intCurrentOperationNumber;

        /// <summary>
        /// Lock-free subscribe. It reads the current delegate, builds the combined list, and stores
        /// it only if the field still holds what was read. CompareExchange returns the field's
        /// actual value, so after a race the loop retries from that value instead of losing another
        /// thread's change.
        /// </summary>
        public virtual event ProgressEventHandler Progress
        {
            add
            {
                ProgressEventHandler onProgressHandler;
                onProgressHandler = onProgress;
                while (true)
                {
                    ProgressEventHandler comparand;
                    ProgressEventHandler value2;
                    comparand = onProgressHandler;
                    value2 = (ProgressEventHandler)Delegate.Combine(comparand, value);
                    onProgressHandler = System.Threading.Interlocked.CompareExchange<ProgressEventHandler>(ref this.onProgress, value2, comparand);
                    if (ReferenceEquals(onProgressHandler, comparand))
                    {
                        return;
                    }
                }
            }
            // Removal uses the same retry loop with Delegate.Remove. Removing a handler that is
            // not subscribed leaves the list unchanged.
            remove
            {
                ProgressEventHandler onProgressHandler;
                onProgressHandler = onProgress;
                while (true)
                {
                    ProgressEventHandler handler;
                    ProgressEventHandler value2;
                    handler = onProgressHandler;
                    value2 = (ProgressEventHandler)Delegate.Remove(handler, value);
                    onProgressHandler = System.Threading.Interlocked.CompareExchange<ProgressEventHandler>(ref this.onProgress, value2, handler);
                    if (ReferenceEquals(onProgressHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. Otherwise the handlers run in subscription
        /// order on the calling thread.
        /// </summary>
        protected virtual void raise_Progress(object sender, ProgressEventArgs e)
        {
            if (onProgress != null)
            {
                onProgress(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onAborted.
        /// </summary>
        public virtual event EventHandler Aborted
        {
            add
            {
                EventHandler onHandler;
                onHandler = onAborted;
                while (true)
                {
                    EventHandler comparand;
                    EventHandler value2;
                    comparand = onHandler;
                    value2 = (EventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onAborted, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler onHandler;
                onHandler = onAborted;
                while (true)
                {
                    EventHandler handler;
                    EventHandler value2;
                    handler = onHandler;
                    value2 = (EventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onAborted, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Aborted subscribers, if there are any.
        /// </summary>
        protected virtual void raise_Aborted(object sender, EventArgs e)
        {
            if (onAborted != null)
            {
                onAborted(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onPaused.
        /// </summary>
        public virtual event EventHandler Paused
        {
            add
            {
                EventHandler onHandler;
                onHandler = onPaused;
                while (true)
                {
                    EventHandler comparand;
                    EventHandler value2;
                    comparand = onHandler;
                    value2 = (EventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onPaused, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler onHandler;
                onHandler = onPaused;
                while (true)
                {
                    EventHandler handler;
                    EventHandler value2;
                    handler = onHandler;
                    value2 = (EventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onPaused, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Paused subscribers, if there are any.
        /// </summary>
        protected virtual void raise_Paused(object sender, EventArgs e)
        {
            if (onPaused != null)
            {
                onPaused(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onContinued.
        /// </summary>
        public virtual event EventHandler Continued
        {
            add
            {
                EventHandler onHandler;
                onHandler = onContinued;
                while (true)
                {
                    EventHandler comparand;
                    EventHandler value2;
                    comparand = onHandler;
                    value2 = (EventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onContinued, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler onHandler;
                onHandler = onContinued;
                while (true)
                {
                    EventHandler handler;
                    EventHandler value2;
                    handler = onHandler;
                    value2 = (EventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onContinued, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Continued subscribers, if there are any.
        /// </summary>
        protected virtual void raise_Continued(object sender, EventArgs e)
        {
            if (onContinued != null)
            {
                onContinued(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onStarting.
        /// </summary>
        public virtual event EventHandler Starting
        {
            add
            {
                EventHandler onHandler;
                onHandler = onStarting;
                while (true)
                {
                    EventHandler comparand;
                    EventHandler value2;
                    comparand = onHandler;
                    value2 = (EventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onStarting, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler onHandler;
                onHandler = onStarting;
                while (true)
                {
                    EventHandler handler;
                    EventHandler value2;
                    handler = onHandler;
                    value2 = (EventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onStarting, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Starting subscribers; OnThreadStarting reads the settings only after this
        /// returns.
        /// </summary>
        protected virtual void raise_Starting(object sender, EventArgs e)
        {
            if (onStarting != null)
            {
                onStarting(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onStarted.
        /// </summary>
        public virtual event EventHandler Started
        {
            add
            {
                EventHandler onHandler;
                onHandler = onStarted;
                while (true)
                {
                    EventHandler comparand;
                    EventHandler value2;
                    comparand = onHandler;
                    value2 = (EventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onStarted, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler onHandler;
                onHandler = onStarted;
                while (true)
                {
                    EventHandler handler;
                    EventHandler value2;
                    handler = onHandler;
                    value2 = (EventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onStarted, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Started subscribers, if there are any.
        /// </summary>
        protected virtual void raise_Started(object sender, EventArgs e)
        {
            if (onStarted != null)
            {
                onStarted(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onStopped.
        /// </summary>
        public virtual event StopEventHandler Stopped
        {
            add
            {
                StopEventHandler onHandler;
                onHandler = onStopped;
                while (true)
                {
                    StopEventHandler comparand;
                    StopEventHandler value2;
                    comparand = onHandler;
                    value2 = (StopEventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<StopEventHandler>(ref this.onStopped, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                StopEventHandler onHandler;
                onHandler = onStopped;
                while (true)
                {
                    StopEventHandler handler;
                    StopEventHandler value2;
                    handler = onHandler;
                    value2 = (StopEventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<StopEventHandler>(ref this.onStopped, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Stopped subscribers, if there are any; OnThreadStopped may throw after this
        /// returns.
        /// </summary>
        protected virtual void raise_Stopped(object sender, ErrorEventArgs e)
        {
            if (onStopped != null)
            {
                onStopped(sender, e);
            }
        }

        /// <summary>
        /// Same atomic add and remove loop as Progress, applied to onStopping.
        /// </summary>
        public virtual event StopEventHandler Stopping
        {
            add
            {
                StopEventHandler onHandler;
                onHandler = onStopping;
                while (true)
                {
                    StopEventHandler comparand;
                    StopEventHandler value2;
                    comparand = onHandler;
                    value2 = (StopEventHandler)Delegate.Combine(comparand, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<StopEventHandler>(ref this.onStopping, value2, comparand);
                    if (ReferenceEquals(onHandler, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                StopEventHandler onHandler;
                onHandler = onStopping;
                while (true)
                {
                    StopEventHandler handler;
                    StopEventHandler value2;
                    handler = onHandler;
                    value2 = (StopEventHandler)Delegate.Remove(handler, value);
                    onHandler = System.Threading.Interlocked.CompareExchange<StopEventHandler>(ref this.onStopping, value2, handler);
                    if (ReferenceEquals(onHandler, handler))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the Stopping subscribers, if there are any.
        /// </summary>
        protected virtual void raise_Stopping(object sender, ErrorEventArgs e)
        {
            if (onStopping != null)
            {
                onStopping(sender, e);
            }
        }

    }
}
