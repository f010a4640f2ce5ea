/*
 * Holds one process-wide library module that is created lazily under a Mutex. ShutDown disposes
 * that module and clears the reference, so the next GetInstance call builds a new one.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dalrivex.GraphicsMill 
{
	public class LibraryModuleAbstract: IDisposable
	{
		protected bool m_bIsDisposed;

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Because of this flag, a second Dispose call or a later finalizer run does nothing.
			if (m_bIsDisposed) return;
			
			m_bIsDisposed = true;
		}

		~LibraryModuleAbstract()
		{
			Dispose(false);
		}

		protected LibraryModuleAbstract()
		{
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(false);
		}
	}

	public class GraphicsMillLibraryModule: LibraryModuleAbstract
	{
		#region Global GraphicsMillModule access methods and vars

		static GraphicsMillLibraryModule s_pInstance = null;
		static Mutex s_pInstanceMutex = new Mutex();

		public static void ShutDown()
		{
			if (s_pInstance != null)
				((IDisposable)s_pInstance).Dispose();
			s_pInstance = null;
		}

		internal static GraphicsMillLibraryModule GetInstance()
		{
			// The mutex serialises the null check and the creation, so threads calling at the same
			// time share one instance.
			LockGetInstance();
			if (s_pInstance == null) 
			{
				s_pInstance = new GraphicsMillLibraryModule();
			}
			UnlockGetInstance();
			return s_pInstance;
		}

		static void LockGetInstance()
		{
			s_pInstanceMutex.WaitOne();
		}

		static void UnlockGetInstance()
		{
			s_pInstanceMutex.ReleaseMutex();
		}

		#endregion

		public new void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(false);
		}
	}
}
