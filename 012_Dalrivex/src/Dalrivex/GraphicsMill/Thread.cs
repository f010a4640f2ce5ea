/*
 * Runs a caller-supplied ThreadStart either on the calling thread or on a new managed thread, and
 * turns the status changes of that run into start, pause, continue, abort and stop notifications.
 * All shared state is guarded by one native mutex through Lock and Unlock. ChangeActivityStatus
 * records each new ActivityStatus and sets a changed flag, which TimerEventProcessor later
 * consumes. In Sync and Async modes that processor runs at once on the thread that changed the
 * status. In AsyncViaMessageLoop mode a Windows Forms timer runs it on the message-loop thread
 * every polling interval.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill
{
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal partial class Thread : IDisposable
    {
        ///////////////////////////////////////////////////////
        //
        // Internal classes, structures & enums
        //
        ///////////////////////////////////////////////////////
		private enum ActivityStatus
        {
			ThreadRequestedToStart = 5,
			ThreadContinued = 4,
			ThreadPaused = 3,
			ThreadStarted = 2,
            ThreadStopped = 1
		}
		
		
        ///////////////////////////////////////////////////////
        //
        // Data members and static data members
        //
        ///////////////////////////////////////////////////////
#region
		public static EventsCallbackDelegate s_pEventsCallback = new EventsCallbackDelegate(Thread.ProgressHandler);

		/// <summary>
		/// The delegate lives in a static field, so it stays reachable for as long as the type is
		/// loaded and the unmanaged thunk built from it does not outlive its target.
		/// </summary>
		public static int GetCallbackPointer()
		{
			return MarshalUtils.GetUnmanagedThunk((Delegate)Thread.s_pEventsCallback);
		}
		
		protected GCHandle m_objPinnedHandle = new GCHandle();

		protected bool m_bDisposed;
		protected bool m_bAborted = false;
		protected bool m_bRunning = false;
		/// <summary>
		/// Set by ChangeActivityStatus and cleared by TimerEventProcessor once it has handled the
		/// pending status.
		/// </summary>
		protected bool m_bActivityStatusChanged = false;
		/// <summary>
		/// While true, completion processing leaves the events block alone, so a caller who
		/// obtained it through GetEvents keeps it after the run stops.
		/// </summary>
		protected bool m_bUserCreatedEvents = false;
		protected bool m_bPaused = false;
		protected bool m_bInEventProcessor = false;
		/// <summary>
		/// Timer interval in milliseconds for AsyncViaMessageLoop mode; the setter raises anything
		/// below 10 to 10.
		/// </summary>
		protected int m_intPollingInterval = 50;
		protected int m_intHandlerThreadId = -1;

		/// <summary>
		/// Sync means Start calls EntryPoint directly on the calling thread instead of creating a
		/// worker thread.
		/// </summary>
		protected SynchronizationMode m_enSyncronizationMode = SynchronizationMode.Sync;
		protected ThreadPriority m_enThreadPriority = ThreadPriority.Normal;

		protected ThreadStart m_pThreadStart;
		protected ThreadStart m_pThreadProc;
		protected System.Threading.Thread m_pThread = null;
		unsafe protected InternalEvents* m_pInternalEvents;
		protected Exception m_pThreadException = null;
		protected Exception m_pEventHandlerException = null;
		protected System.Windows.Forms.Timer m_pWindowsTimer;
		
		/// <summary>
		/// Native mutex behind Lock and Unlock; nested Lock calls on one thread, such as Start
		/// calling ChangeActivityStatus, rely on the owning thread being able to acquire it again.
		/// </summary>
		unsafe protected void* m_hSynchronizer;
		/// <summary>
		/// Reset by Start and set again by the completion path in TimerEventProcessor, so it is
		/// unsignaled only while a run is in progress.
		/// </summary>
		unsafe protected void* m_hRunningEvent;
		unsafe protected void* m_hPauseEvent;
		/// <summary>
		/// In AsyncViaMessageLoop mode this is reset on each status change and set again after
		/// every processor pass.
		/// </summary>
		unsafe protected void* m_hChangedStatusSynchronizer;
		
        ///////////////////////////////////////////////////////
        //
        // Progress-related data
        //
        ///////////////////////////////////////////////////////
		protected ProgressEventArgs m_pLastProgressValues = null;
		protected int m_intProgressCheckPoints = 5;
		protected int m_intNextProgressCheckPoint = 0;

#endregion


        
 
        ///////////////////////////////////////////////////////
        //
        // Constructors
        //
        ///////////////////////////////////////////////////////
#region                
		unsafe public Thread(ThreadStart threadProc) 
		{
			m_enActivityStatus = ActivityStatus.ThreadStopped;

			// A null procedure is accepted here, but Start throws until a non-null one is
			// assigned.
			m_pThreadStart = threadProc;
			
			GraphicsMillLibraryModule.GetInstance();
            // The worker thread runs EntryPoint, which wraps the caller's procedure, rather than
            // running m_pThreadStart directly.
            m_pThreadProc = new ThreadStart(this.EntryPoint);
            // A Windows Forms timer raises Tick on the thread that pumps messages, so the event
            // processor runs there in message-loop mode.
            m_pWindowsTimer = new System.Windows.Forms.Timer();
            m_pWindowsTimer.Tick += new EventHandler(this.WindowsTimerHandler);

			// Each native handle is checked against zero, the failure value these creation calls
			// return. If a later creation fails, the handles already created remain open.
			m_hSynchronizer = Module1.CreateMutexW(0, 0, 0);
			if (m_hSynchronizer == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");

			// Following the Win32 signature, the arguments (0, 1, 1, 0) give an unnamed
			// manual-reset event that starts signaled; the two events below are created the same
			// way.
			m_hPauseEvent = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hPauseEvent == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");
			
			m_hRunningEvent = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hRunningEvent == (void*)0)
				    throw new UnexpectedException("Unable to create synchronization object.");

			m_hChangedStatusSynchronizer = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hChangedStatusSynchronizer == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");
		}

		/// <summary>
		/// Leaves ThreadStart null, so the ThreadStart property must be set before Start.
		/// </summary>
		unsafe public Thread()
		{
			m_enActivityStatus = ActivityStatus.ThreadStopped;

			GraphicsMillLibraryModule.GetInstance();
            m_pThreadProc = new ThreadStart(this.EntryPoint);
            m_pWindowsTimer = new System.Windows.Forms.Timer();
            m_pWindowsTimer.Tick += new EventHandler(this.WindowsTimerHandler);

			m_hSynchronizer = Module1.CreateMutexW(0, 0, 0);
			if (m_hSynchronizer == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");

			m_hPauseEvent = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hPauseEvent == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");
			
			m_hRunningEvent = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hRunningEvent == (void*)0)
				    throw new UnexpectedException("Unable to create synchronization object.");

			m_hChangedStatusSynchronizer = Module1.CreateEventW(0, 1, 1, 0);
			if (m_hChangedStatusSynchronizer == (void*)0)
			    throw new UnexpectedException("Unable to create synchronization object.");
		}
#endregion


		
        ///////////////////////////////////////////////////////
        //
        // Finalization and disposing
        //
        ///////////////////////////////////////////////////////
#region		
		unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		    try
            {
				// Only the managed timer depends on disposing; the native handles are closed on
				// both paths.
				if (disposing)
					if (m_pWindowsTimer != null) 
						m_pWindowsTimer.Dispose();
    
				Module1.CloseHandle(m_hSynchronizer);
				Module1.CloseHandle(m_hPauseEvent);
				Module1.CloseHandle(m_hRunningEvent);
				Module1.CloseHandle(m_hChangedStatusSynchronizer);
				
				ReturnEventsInternal();
            }
		    finally 
            {
            	// Runs even if closing or returning events throws, so the object never keeps
            	// pointers to released resources.
            	m_pWindowsTimer = null;
            	m_pInternalEvents = null;
            	m_hRunningEvent = m_hPauseEvent = m_hSynchronizer = m_hChangedStatusSynchronizer = (void*)(-1);
            }
		}
		
		public virtual void Dispose()
		{
			// A second Dispose does nothing. The flag is set even when Dispose(true) throws, so
			// that call is never retried.
			if (!m_bDisposed) 
			{
				try
				{
					Dispose(true);
				}
				finally
				{
					m_bDisposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}
#endregion
		
		
		
        ///////////////////////////////////////////////////////
        //
        // Properties
        //
        ///////////////////////////////////////////////////////
#region
		public SynchronizationMode SynchronizationMode
		{
			get 
			{
				return m_enSyncronizationMode;
			}
			set 
			{
				// The mode cannot change during a run, because completion handling and timer use
				// depend on the mode the run started with.
				if (m_bRunning) 
					throw new OperationNotCompletedException();

				Validator.ValidateEnum("mode", typeof(SynchronizationMode), value);

				Lock();
				try
				{
					m_enSyncronizationMode = value;
				}
				finally 
				{
					Unlock();
				}
			}
		}

		public bool Completed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{ 
				// Also true before the first Start, because m_bRunning is set only by Start and
				// cleared by completion processing.
				return !(m_bRunning);
			}
		}


		public Exception Exception
		{
			get 
			{ 
				// An exception thrown by an event handler takes priority over one from the worker
				// procedure when both are recorded.
				if (m_pEventHandlerException != null)
					return m_pEventHandlerException;
				else
					return m_pThreadException; 
			}
		}
		
		public ThreadStart ThreadStart
		{
			set 
			{ 
				m_pThreadStart = value; 
			}
			get 
			{ 
				return m_pThreadStart; 
			}
		}
		
		public ThreadPriority Priority
		{
			set 
			{
				Lock();
				try
				{
					// Applies at once to a live worker thread and is stored for the next Start,
					// which copies it onto the new thread.
					if (m_pThread != null)
					    m_pThread.Priority = value;

					m_enThreadPriority = value;
				}
				finally 
				{
					Unlock();
				}
			}
			get 
			{ 
				return m_enThreadPriority; 
			}
		}
#endregion		
		
		
        ///////////////////////////////////////////////////////
        //
        // Methods
        //
        ///////////////////////////////////////////////////////
#region
		unsafe public InternalEvents* GetEvents()
		{
			// Marks the events block as caller-owned, so TimerEventProcessor does not return it
			// when the run stops.
			m_bUserCreatedEvents = true;

			return GetEventsInternal();
		}
		
		public void ReturnEvents()
		{
			m_bUserCreatedEvents = false;
			ReturnEventsInternal();
		}

		public int PollingInterval
		{
			set 
			{ 
				// Only the lower bound changes a value: 5 becomes 10, while 100 is stored as 100.
				// The timer reads it only in RunTimer, so a new value takes effect at the next
				// Start.
				if (value < 10)
					m_intPollingInterval = 10;

				else if (value > value)
					m_intPollingInterval = value;

				else
					m_intPollingInterval = value;
			}
			get 
			{ 
				return m_intPollingInterval; 
			}
		}


		unsafe public void Start()
		{
			Lock();
			try
			{
				// Every precondition is checked under the lock before any state is touched, so a
				// rejected call leaves the object unchanged.
				if (m_pThreadStart == null)
					throw new Exception("Start method is not selected.");

				if (m_bRunning)
					throw new OperationNotCompletedException();

				if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop && 
					!Application.MessageLoop)
					throw new MessageLoopNotPresentedException();

				m_bInEventProcessor = false;

				m_intNextProgressCheckPoint = 0;
				m_pLastProgressValues = null;

				// Acquires the events block before Starting is raised and before the procedure
				// runs.
				GetEventsInternal();

				raise_Starting(this, EventArgs.Empty);

				// In message-loop mode this starts the timer. For this status ChangeActivityStatus
				// does no event processing, so nothing is reported until the procedure itself
				// reports a status.
				ChangeActivityStatus(ActivityStatus.ThreadRequestedToStart);
				m_pLastProgressValues = null;
				m_bRunning = true;
				// Resetting the running event before the work starts means a waiter on it blocks
				// until completion sets it again.
				Module1.ResetEvent(m_hRunningEvent);
				Module1.SetEvent(m_hPauseEvent);
				Module1.SetEvent(m_hChangedStatusSynchronizer);
				
				if (m_enSyncronizationMode != SynchronizationMode.Sync) 
				{
					m_pThread = new System.Threading.Thread(m_pThreadProc);
					m_pThread.Priority = m_enThreadPriority;
					m_pThread.Start();
				}
				else
					EntryPoint();
			}
			finally 
			{
				Unlock();
			}
		}

		unsafe public void Abort()
		{
			Lock();
			try 
			{
				// The flag is set only while an operation runs, and before the stop request, so
				// completion processing raises Aborted even if the worker already finished.
				if (!Completed)
					m_bAborted = true;
				if (!Completed && m_pInternalEvents != null) 
					Module1.cdr(m_pInternalEvents);
			}
			finally 
			{
				Unlock();
			}

			// Called after releasing the lock, so completion processing, which takes the same
			// lock, is not blocked by this thread.
			WaitForCompletion();
		}
#endregion
		
		
		
        ///////////////////////////////////////////////////////
        //
        // Event handlers
        //
        ///////////////////////////////////////////////////////
#region
		private void WindowsTimerHandler(object sender, EventArgs e)
		{
			// Ticks in the other modes are ignored, because there ChangeActivityStatus runs the
			// processor directly.
			if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
				TimerEventProcessor();
		}
#endregion
		
		
		
        ///////////////////////////////////////////////////////
        //
        // Worker methods
        //
        ///////////////////////////////////////////////////////
#region
		unsafe private void TimerEventProcessor()
		{
			bool completed = false;
			
			Lock();
			try
			{
				m_bInEventProcessor = true;
			
				// Clearing the flag here means the switch below does not see the Started change a
				// second time.
				if (m_bActivityStatusChanged && m_enActivityStatus == ActivityStatus.ThreadStarted)
				{
					m_bActivityStatusChanged = false;
				   	
				    FireStartedEvent(this, EventArgs.Empty);
				}

				// Progress is reported only between a real start and a stop, and never while
				// paused or after an abort request.
				if (m_bRunning && !m_bAborted && !m_bPaused && 
					m_enActivityStatus != ActivityStatus.ThreadRequestedToStart &&
					m_enActivityStatus != ActivityStatus.ThreadPaused)
					UpdateProgress();


				if (m_bActivityStatusChanged)
				{
					m_bActivityStatusChanged = false;

					switch(m_enActivityStatus)
				    {
					    // Example: in Sync mode, the procedure reporting ThreadStopped reaches
					    // this case through ChangeActivityStatus. Stopping fires here, and Aborted
					    // (if requested) and Stopped fire in the finally block.
					    case ActivityStatus.ThreadStopped:

						    completed = true;
							m_pThread = null;

							FireStoppingEvent(this, new ErrorEventArgs(this.Exception));
						    break;

						case ActivityStatus.ThreadPaused:

							FirePausedEvent(this, EventArgs.Empty);
						    break;

						case ActivityStatus.ThreadContinued:

						    FireContinuedEvent(this, EventArgs.Empty);
						    break;
					}
				}
			}
			finally 
			{
			    if (completed)
					try
					{
					    // The running event is set before m_bRunning is cleared, and Aborted is
					    // raised before Stopped.
					    Module1.SetEvent(m_hRunningEvent);
						m_bRunning = false;
						
						if (m_bAborted)
						{
						    FireAbortedEvent(this, EventArgs.Empty);
						    m_bAborted = false;
						}
						FireStoppedEvent(this, new ErrorEventArgs(this.Exception));
					}
					finally 
		            {
						// This cleanup runs even if an Aborted or Stopped handler throws, so the
						// timer stops and the lock is released.
						m_intHandlerThreadId = -1;

						if (!m_bUserCreatedEvents) 
							ReturnEventsInternal();
						
						// Signals that the pending status has been processed, so message-loop mode
						// knows this pass is done.
						if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
							Module1.SetEvent(m_hChangedStatusSynchronizer);

						StopTimer();
						m_bInEventProcessor = false;

						Unlock();
					}
				else
				{
					if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
						Module1.SetEvent(m_hChangedStatusSynchronizer);

					m_bInEventProcessor = false;
					Unlock();
				}
			}
		}
#endregion


		
        ///////////////////////////////////////////////////////
        //
        // Private methods
        //
        ///////////////////////////////////////////////////////
#region
		unsafe private void Lock()
		{
			// Waits with no timeout; uint.MaxValue is the infinite wait value.
			Module1.WaitForSingleObject(m_hSynchronizer, uint.MaxValue);
		}

		unsafe private void Unlock()
		{
			Module1.ReleaseMutex(m_hSynchronizer);
		}

		unsafe private void ChangeActivityStatus(ActivityStatus status)
		{
			Lock();
			try 
			{
				// Reporting the current status again is a no-op and sets no changed flag.
				if (m_enActivityStatus != status) 
				{
					m_enActivityStatus = status;
					m_bActivityStatusChanged = true;

					if (status == ActivityStatus.ThreadRequestedToStart)
						RunTimer();

					// Exceptions and progress from the previous run are cleared only once the new
					// run has really started.
					if (status == ActivityStatus.ThreadStarted) 
					{
						m_pThreadException = null;
						m_pEventHandlerException = null;
						m_pLastProgressValues = null;
					}
												
					// For Sync and Async modes the processor runs on the calling thread, so
					// handlers fire on the worker thread in Async mode.
					if (status != ActivityStatus.ThreadRequestedToStart)
						switch (m_enSyncronizationMode)
						{
							case SynchronizationMode.Sync:
							case SynchronizationMode.Async:
							
								TimerEventProcessor();
								break;
							
							case SynchronizationMode.AsyncViaMessageLoop:

								Module1.ResetEvent(m_hChangedStatusSynchronizer);
						        break;
						}


				    if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
					{
						//we need to wait for notification about paused/continued statuses
						//to be sure that we cannot pause and continue immediately
						if (status == ActivityStatus.ThreadPaused || 
						    status == ActivityStatus.ThreadContinued)
							TimerEventProcessor();
					}
				}
			}
			finally 
			{
				Unlock();
			}
		}
		
		private void RunTimer()
		{
			Lock();
			try
			{
				// In the other modes the timer is never enabled, so both RunTimer and StopTimer do
				// nothing.
				if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
				{
				    m_pWindowsTimer.Interval = m_intPollingInterval;
				    m_pWindowsTimer.Enabled = true;
				}
			}
			finally 
			{
				Unlock();
			}
		}
		
		private void StopTimer()
		{
			Lock();
			try
			{
				if (m_enSyncronizationMode == SynchronizationMode.AsyncViaMessageLoop)
			        m_pWindowsTimer.Enabled = false;
			}
			finally 
			{
				Unlock();
			}
		}
#endregion

        /// <summary>
        /// Each raise_ method invokes its event only when a handler is attached, and an exception
        /// from a handler propagates to the raise_ caller.
        /// </summary>
        public event ProgressEventHandler Progress;
        protected void raise_Progress(object i1, ProgressEventArgs i2)
        {
            if (this.Progress != null)
            {
                this.Progress((object)i1, i2);
            }
        }

        public event EventHandler Aborted;
        protected void raise_Aborted(object i1, EventArgs i2)
        {
            if (this.Aborted != null)
            {
                this.Aborted((object)i1, i2);
            }
        }

        public event EventHandler Paused;
        protected void raise_Paused(object i1, EventArgs i2)
        {
            if (this.Paused != null)
            {
                this.Paused((object)i1, i2);
            }
        }

        public event EventHandler Continued;
        protected void raise_Continued(object i1, EventArgs i2)
        {
            if (this.Continued != null)
            {
                this.Continued((object)i1, i2);
            }
        }

        public event EventHandler Starting;
        protected void raise_Starting(object i1, EventArgs i2)
        {
            if (this.Starting != null)
            {
                this.Starting((object)i1, i2);
            }
        }

        public event EventHandler Started;
        protected void raise_Started(object i1, EventArgs i2)
        {
            if (this.Started != null)
            {
                this.Started((object)i1, i2);
            }
        }

        public event StopEventHandler Stopped;
        protected void raise_Stopped(object i1, ErrorEventArgs i2)
        {
            if (this.Stopped != null)
            {
                this.Stopped((object)i1, i2);
            }
        }

        public event StopEventHandler Stopping;
        protected void raise_Stopping(object i1, ErrorEventArgs i2)
        {
            if (this.Stopping != null)
            {
                this.Stopping((object)i1, i2);
            }
        }

        /// <summary>
        /// Stops the garbage collector from finalizing this object without disposing it or closing
        /// its native handles.
        /// </summary>
        public void SuppressFinalization()
        {
            GC.SuppressFinalize(this);
        }
    }
}
