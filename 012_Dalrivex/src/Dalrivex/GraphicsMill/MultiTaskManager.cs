/*
 * Runs a fixed set of ISyncHandler tasks as one ISyncHandler. It subscribes to each task's events,
 * tracks which tasks are starting, running and stopped, and re-raises those events with itself as
 * sender. Abort, Pause, Continue and the settings for priority, synchronization mode and exception
 * throwing are passed on to the tasks, mostly under the object's lock. Each task's progress report
 * is stored, and the reports are combined into one weighted total that is raised only when it
 * changes. WaitForCompletion polls the stopped flags until every task is stopped, blocking on each
 * running task's own wait along the way.
 */
using System;
using System.Threading;
using System.Runtime;
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill
{
	public partial class MultiTaskManager : LockableObject, ISyncHandler
	{
		#region Interface Implementation

		/// <summary>
		/// True only when every task's stopped flag is set, either by its Stopped event or by
		/// Abort.
		/// </summary>
		public virtual bool Completed
		{
			get
			{
				bool blnResult = false;

				Lock();

				try
				{
					CheckIsObjectDisposed();
					blnResult = _Completed;
				}
				finally
				{
					Unlock();
				}

				return blnResult;
			}
		}


		public virtual System.Threading.ThreadPriority Priority
		{
			set
			{
				Lock();

				try
				{
					CheckIsObjectDisposed();
					_Priority = value;
				}
				finally
				{
					Unlock();
				}
			}
			get
			{
				// Reads only the first task, so it matches the others only while the setter's
				// value is still in place on all of them. It takes no lock, and with an empty task
				// list the array access throws IndexOutOfRangeException.
				System.Threading.ThreadPriority objResult = m_pTasks[0].Priority;

				return objResult;
			}
		}

		
		public virtual SynchronizationMode SynchronizationMode
		{
			get
			{
				SynchronizationMode objResult;

				Lock();

				try
				{
					CheckIsObjectDisposed();
					objResult = _SynchronizationMode;
				}
				finally
				{
					Unlock();
				}

				return objResult;
			}
			set
			{
				Lock();

				try
				{
					CheckIsObjectDisposed();
					_SynchronizationMode = value;
				}
				finally
				{
					Unlock();
				}
			}
		}


		public virtual bool ExceptionThrowEnabled
		{
			set
			{
				Lock();

				try
				{
					CheckIsObjectDisposed();
					_ExceptionThrowEnabled = value;
				}
				finally
				{
					Unlock();
				}
			}
			get
			{
				// Like the Priority getter, this reports the first task only and takes no lock.
				bool blnResult = m_pTasks[0].ExceptionThrowEnabled;
				
				return blnResult;
			}
		}


		public virtual event Dalrivex.GraphicsMill.ProgressEventHandler Progress;

		/// <summary>
		/// The null check skips raising the event when nothing is subscribed; the raise_ methods
		/// below follow the same pattern.
		/// </summary>
		protected virtual void raise_Progress(object i1, Dalrivex.GraphicsMill.ProgressEventArgs i2)
		{if (Progress != null)Progress(i1, i2);}


		public virtual event System.EventHandler Aborted;

		protected virtual void raise_Aborted(object i1, System.EventArgs i2)
		{if (Aborted != null)Aborted(i1, i2);}


		public virtual event System.EventHandler Paused;

		protected virtual void raise_Paused(object i1, System.EventArgs i2)
		{if (Paused != null)Paused(i1, i2);}


		public virtual event System.EventHandler Continued;

		protected virtual void raise_Continued(object i1, System.EventArgs i2)
		{if (Continued != null)Continued(i1, i2);}


		public virtual event System.EventHandler Starting;

		protected virtual void raise_Starting(object i1, System.EventArgs i2)
		{if (Starting != null)Starting(i1, i2);}


		public virtual event System.EventHandler Started;

		protected virtual void raise_Started(object i1, System.EventArgs i2)
		{if (Started != null)Started(i1, i2);}


		public virtual event Dalrivex.GraphicsMill.StopEventHandler Stopped;

		protected virtual void raise_Stopped(object i1, Dalrivex.GraphicsMill.ErrorEventArgs i2)
		{if (Stopped != null)Stopped(i1, i2);}


		public virtual event Dalrivex.GraphicsMill.StopEventHandler Stopping;

		protected virtual void raise_Stopping(object i1, Dalrivex.GraphicsMill.ErrorEventArgs i2)
		{if (Stopping != null)Stopping(i1, i2);}


		/// <summary>
		/// Raised once at the end of each polling pass of WaitForCompletion.
		/// </summary>
		public event Dalrivex.GraphicsMill.WaitingForCompletionEventHandler WaitingForCompletion;
		
		protected void raise_WaitingForCompletion(object i1, System.EventArgs i2)
		{if (WaitingForCompletion != null)WaitingForCompletion(i1, i2);}


		#endregion



		#region Private Variables

		/// <summary>
		/// Task list. A task's index here also selects its entries in the difficulty, progress and
		/// stopped arrays.
		/// </summary>
		private ISyncHandler[]				m_pTasks				= null;

		/// <summary>
		/// Relative weights: a task's share of the total progress is its weight divided by
		/// m_intDifficultySum.
		/// </summary>
		private int[]						m_pDifficultyProportions= null;

		/// <summary>
		/// Last Maximum reported by each task; m_objProgressDividends holds the matching Current
		/// values.
		/// </summary>
		private int[]						m_objProgressDividers	= null;
		private int[]						m_objProgressDividends	= null;
		private int							m_intDifficultySum		= 0;
		private int							m_intProgressMax		= 0;
		/// <summary>
		/// Last combined value that was raised, used to suppress repeated Progress events.
		/// </summary>
		private int							m_intProgressPrevValue	= 0;

		private int							m_intStartingTasks		= 0;

		/// <summary>
		/// Tasks that raised Started and have not yet raised Stopped; Abort, Pause and Continue act
		/// only on these.
		/// </summary>
		private System.Collections.ArrayList	m_pRunningTasks			= null;

		private bool						m_bIsObjectDisposed		= false;

		/// <summary>
		/// Set when a task stops or on Abort. A set flag makes WaitForCompletion skip the task and
		/// makes OnTaskStartingHandler refuse to start it.
		/// </summary>
		private bool[]						m_objStoppedTasks		= null;

		#endregion



		#region Dispose

		private void RegisterTask(ISyncHandler pTask)
		{
			pTask.Progress	+= new Dalrivex.GraphicsMill.ProgressEventHandler(OnTaskProgressHandler);

			pTask.Aborted	+= new System.EventHandler(OnTaskAbortHander);
			pTask.Paused	+= new System.EventHandler(OnTaskPauseHandler);
			pTask.Continued	+= new System.EventHandler(OnTaskContinueHandler);

			pTask.Starting	+= new System.EventHandler(OnTaskStartingHandler);
			pTask.Started	+= new System.EventHandler(OnTaskStartedHandler);

			pTask.Stopping	+= new Dalrivex.GraphicsMill.StopEventHandler(OnTaskStoppingHandler);
			pTask.Stopped	+= new Dalrivex.GraphicsMill.StopEventHandler(OnTaskStoppedHandler);
		}


		/// <summary>
		/// A new delegate built from the same method and target compares equal to the one added in
		/// RegisterTask, so each -= removes that subscription.
		/// </summary>
		private void UnregisterTask(ISyncHandler pTask)
		{
			pTask.Progress	-= new Dalrivex.GraphicsMill.ProgressEventHandler(OnTaskProgressHandler);

			pTask.Aborted	-= new System.EventHandler(OnTaskAbortHander);
			pTask.Paused	-= new System.EventHandler(OnTaskPauseHandler);
			pTask.Continued	-= new System.EventHandler(OnTaskContinueHandler);

			pTask.Starting	-= new System.EventHandler(OnTaskStartingHandler);
			pTask.Started	-= new System.EventHandler(OnTaskStartedHandler);

			pTask.Stopping	-= new Dalrivex.GraphicsMill.StopEventHandler(OnTaskStoppingHandler);
			pTask.Stopped	-= new Dalrivex.GraphicsMill.StopEventHandler(OnTaskStoppedHandler);
		}


		#region Dispose Pattern

		protected internal override void Dispose(bool disposing)
		{
			if (m_pTasks != null)
			{
				for (int i = 0; i < m_pTasks.Length; i++)
				{
					// Handlers are removed only on explicit disposal, so the tasks stop calling
					// back into this object.
					if (disposing)
					{
						UnregisterTask(m_pTasks[i]);
					}
				}
			}

			base.Dispose(disposing);
		}


		public override void Dispose()
		{
			// The flag is checked before the lock is taken, so a second Dispose returns
			// immediately.
			if (m_bIsObjectDisposed)
			{
				return;
			}

			Lock();
			try
			{
				Dispose(true);
			}
			finally
			{
				// This is set in finally, so the object counts as disposed even if Dispose(true)
				// throws.
				m_bIsObjectDisposed = true;
				System.GC.SuppressFinalize(this);
				Unlock();
			}
		}

		#endregion

		#endregion

		#region Public Methods

		public int TaskCount
		{
			get
			{
				int intResult = m_pTasks.Length;
				
				return intResult;
			}
		}


		public ISyncHandler GetTask(int index)
		{
			if (index < 0 || index >= m_pTasks.Length)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}

			ISyncHandler objResult = m_pTasks[index];

			return objResult;
		}


		public virtual void Abort()
		{
			Lock();

			try
			{
				CheckIsObjectDisposed();
				_Abort();
			}
			finally
			{
				Unlock();
			}
		}


		public virtual void Pause()
		{
			// Runs under the lock, like Abort, so the running-task list cannot change while it is
			// being walked.
			Lock();

			try
			{
				CheckIsObjectDisposed();
				_Pause();
			}
			finally
			{
				Unlock();
			}
		}


		public virtual void Continue()
		{
			Lock();

			try
			{
				CheckIsObjectDisposed();
				_Continue();
			}
			finally
			{
				Unlock();
			}
		}



		public virtual void WaitForCompletion()
		{
			int i, j;
			bool blnSolveConflict	= false;

			bool bWhileEnd			= false;

			ISyncHandler pTask		= null;
			ISyncHandler pOtherTask	= null;

			// Each pass ends the loop only if every stopped flag was already set. Otherwise it
			// raises WaitingForCompletion and sleeps 100 ms before polling again.
			while (!bWhileEnd)
			{
				bWhileEnd = true;
				
				for (i = 0; i < m_pTasks.Length; i++)
				{
					Lock();
					try
					{
						if (m_objStoppedTasks[i])
						{
							// The continue still runs the finally block, so the lock is released
							// for skipped tasks.
							continue;
						}

						bWhileEnd = false;
					
						blnSolveConflict = false;
						pTask = (ISyncHandler)m_pTasks[i];
					
						for (j = 0; j < m_pRunningTasks.Count; j++)
						{
							pOtherTask = (ISyncHandler)m_pRunningTasks[j];

							if (pTask == pOtherTask)
							{
								blnSolveConflict = true;
							}
						}
					}
					finally
					{
						Unlock();
					}

					// Only tasks that have started are waited on directly, and the wait runs after
					// Unlock so the lock is not held while blocking. Tasks that have not started
					// keep the loop polling.
					if (blnSolveConflict)
					{
						pTask.WaitForCompletion();
					}
				}

				
				System.EventArgs e = System.EventArgs.Empty;
				raise_WaitingForCompletion(this, e);

				System.Threading.Thread.Sleep(100);
			}
		}

		#endregion



		protected internal void CheckIsObjectDisposed()
		{
			if (m_bIsObjectDisposed)
			{
				throw new System.ObjectDisposedException("MultiTaskManager");
			}
		}

		#region Utility functions

		/// <summary>
		/// Weighted average of each task's Current/Maximum. Example: weights 1 and 3 (sum 4),
		/// reports 50/100 and 10/20, and m_intProgressMax 1000 give 0.5*0.25 + 0.5*0.75 = 0.5, so
		/// Current is 500.
		/// </summary>
		private ProgressEventArgs CalculateTotalProgress()
		{
			int i;
			double dblTotalPercentComplete	= 0.0;
			
			for (i = 0; i < m_pTasks.Length; i++)
			{
				double dblPercentComplete 
					= (double)m_objProgressDividends[i] / m_objProgressDividers[i];

				double dblTaskDifficulty 
					= (double)m_pDifficultyProportions[i] / m_intDifficultySum;

				dblTotalPercentComplete += dblPercentComplete * dblTaskDifficulty;
			}

			int intMax = m_intProgressMax;
			// The cast truncates, so 0.4999 * 1000 = 499.9 becomes 499. The result is then clamped
			// to the range 0 to intMax.
			int intCurrent = (int)(dblTotalPercentComplete * m_intProgressMax);
			int intCurrentFormatted;
			
			if (intCurrent < 0)
			{
				intCurrentFormatted = 0;
			}
			else if (intCurrent > intMax)
			{
				intCurrentFormatted = intMax;
			}
			else
			{
				intCurrentFormatted = intCurrent;
			}

			ProgressEventArgs e = new ProgressEventArgs(intCurrentFormatted, m_intProgressMax);

			return e;
		}


		private void _Abort()
		{
			int i;
			ISyncHandler pTask = null;

			for (i = 0; i < m_pRunningTasks.Count; i++)
			{
				pTask = (ISyncHandler)m_pRunningTasks[i];
				pTask.Abort();
			}

			// Every task is marked stopped, including tasks that never started. This lets
			// WaitForCompletion finish, and any later Starting event from a task is then refused.
			for (i = 0; i < m_pTasks.Length; i++)
			{
				m_objStoppedTasks[i] = true;
			}
		}


		private void _Pause()
		{
			int i;
			ISyncHandler pTask = null;
			
			for (i = 0; i < m_pRunningTasks.Count; i++)
			{
				pTask = (ISyncHandler)m_pRunningTasks[i];
				pTask.Pause();
			}
		}


		private void _Continue()
		{
			int i;
			ISyncHandler pTask = null;
			
			for (i = 0; i < m_pRunningTasks.Count; i++)
			{
				pTask = (ISyncHandler)m_pRunningTasks[i];
				pTask.Continue();
			}
		}


		private bool _Completed
		{
			get
			{
				int i;
				for (i = 0; i < m_pTasks.Length; i++)
				{
					bool blnNested = m_objStoppedTasks[i];
					
					if (!blnNested)
					{
						return false;
					}
				}

				// With an empty task list this is true.
				return true;
			}
		}

		#region Synchronization Properties

		private System.Threading.ThreadPriority _Priority
		{
			set
			{
				int i;
				for (i = 0; i < m_pTasks.Length; i++)
				{
					((ISyncHandler)m_pTasks[i]).Priority = value;
				}
			}
		}


		private SynchronizationMode _SynchronizationMode
		{
			set
			{
				int i;
				for (i = 0; i < m_pTasks.Length; i++)
				{
					((ISyncHandler)m_pTasks[i]).SynchronizationMode = value;
				}
			}
			// Reports the first task whose mode is not Sync, or Sync when all tasks use Sync or
			// the list is empty.
			get
			{
				int i;
				for (i = 0; i < m_pTasks.Length; i++)
				{
					if ((m_pTasks[i]).SynchronizationMode != SynchronizationMode.Sync)
					{
						return (m_pTasks[i]).SynchronizationMode;
					}
				}

				return SynchronizationMode.Sync;
			}
		}


		private bool _ExceptionThrowEnabled
		{
			set
			{
				int i;
				for (i = 0; i < m_pTasks.Length; i++)
				{
					((ISyncHandler)m_pTasks[i]).ExceptionThrowEnabled = value;
				}
			}
		}

		#endregion



		#region Work with Handlers

		/// <summary>
		/// The handlers re-raise each event with this manager as sender, so subscribers do not see
		/// which task raised it.
		/// </summary>
		private void OnTaskAbortHander(object sender, System.EventArgs e)
		{
			CheckIsObjectDisposed();
			raise_Aborted(this, e);
		}


		private void OnTaskPauseHandler(object sender, System.EventArgs e)
		{
			CheckIsObjectDisposed();
			raise_Paused(this, e);
		}


		private void OnTaskContinueHandler(object sender, System.EventArgs e)
		{
			CheckIsObjectDisposed();
			raise_Continued(this, e);
		}


		private void OnTaskStartingHandler(object sender, System.EventArgs e)
		{
			int i;
			ISyncHandler pTask = null;

			CheckIsObjectDisposed();

			Lock();
			
			// This count goes up here and down in OnTaskStartedHandler, so it counts tasks between
			// the two events.
			m_intStartingTasks++;

			bool blnStartingAllowed = false;
			pTask = (ISyncHandler)sender;

			// The sender is matched by reference. A task that is not in the list, or whose stopped
			// flag is already set, is not allowed to start.
			for (i = 0; i < m_pTasks.Length; i++)
			{
				if (pTask == m_pTasks[i])
				{
					if (!m_objStoppedTasks[i])
					{
						blnStartingAllowed = true;
						break;
					}
				}
			}

			if (!blnStartingAllowed)
			{
				// The task is aborted and the lock released before the exception propagates into
				// the code that raised the task's Starting event.
				pTask.Abort();

				Unlock();
				throw new UnexpectedException("One task couldn't be performed more times than mentioned in the task list");	
			}
			else
			{
				Unlock();
			}

			raise_Starting(this, e);
		}


		private void OnTaskStartedHandler(object sender, System.EventArgs e)
		{
			Lock();
			m_intStartingTasks--;
			
			try
			{
				CheckIsObjectDisposed();
				// The task becomes eligible for Abort, Pause, Continue and direct waiting only
				// once it has raised Started.
				m_pRunningTasks.Add((ISyncHandler)sender);
			}
			finally
			{
				Unlock();
			}

			raise_Started(this, e);
		}


		private void OnTaskStoppedHandler(object sender, Dalrivex.GraphicsMill.ErrorEventArgs e)
		{
			Lock();
			try
			{
				CheckIsObjectDisposed();

				// The flag is set and the task leaves the running list in the same locked step, so
				// WaitForCompletion never sees a stopped task as still running.
				m_objStoppedTasks[GetTaskIndex((ISyncHandler)sender)] = true;
				m_pRunningTasks.Remove((ISyncHandler)sender);
			}
			finally
			{
				Unlock();
			}

			// Stopped is raised after Unlock, so subscribers run without holding the lock.
			raise_Stopped(this, e);
		}


		private void OnTaskStoppingHandler(object sender, Dalrivex.GraphicsMill.ErrorEventArgs e)
		{
			CheckIsObjectDisposed();
			raise_Stopping(this, e);
		}


		private void OnTaskProgressHandler(object sender, Dalrivex.GraphicsMill.ProgressEventArgs e)
		{
			ProgressEventArgs totalProgress	= null;

			totalProgress = null;

			int intTaskIndex;

			bool blnUpdateProgress	= false;
			
			Lock();
			try
			{
				CheckIsObjectDisposed();

				intTaskIndex = GetTaskIndex((ISyncHandler)sender);

				m_objProgressDividends[intTaskIndex]	= e.Current;
				m_objProgressDividers[intTaskIndex]		= e.Maximum;

				totalProgress	 = CalculateTotalProgress();

				// Progress is raised only when the combined integer changes. For example, reports
				// that keep the total at 500 raise nothing, and a first total of 0 is never raised
				// because the previous value starts at 0.
				if (m_intProgressPrevValue != totalProgress.Current)
				{
					blnUpdateProgress	= true;
					m_intProgressPrevValue = totalProgress.Current;
				}

				if (blnUpdateProgress)
				{
					// Unlike the other handlers, this one raises its event while still holding the
					// lock.
					raise_Progress(this, totalProgress);
				}
			}
			finally
			{
				Unlock();
			}
		}

		#endregion

		#endregion
	}
}
