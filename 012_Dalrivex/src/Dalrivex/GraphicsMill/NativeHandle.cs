/*
 * Holds a native metadata pointer that is null from construction and is cleared through reset(0)
 * on either branch of Dispose(bool). Callers read the raw pointer through op_MemberSelection or
 * GetNativePointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
namespace Dalrivex.GraphicsMill
{
	internal partial class NativeHandle : IDisposable
	{
		private unsafe ImagingFramework.NativeMetadata* m_native_ptr;

		private unsafe void DisposeManaged()
		{
			this.reset(0L);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
			else
			{
				this.DisposeNative();
			}
		}

		private unsafe void DisposeNative()
		{
			this.reset(0L);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			// KeepAlive keeps this object reachable until Dispose(true) has finished, so
			// finalization cannot begin while the pointer is being reset.
			GC.KeepAlive(this);
		}

		public unsafe NativeHandle()
		{
			this.m_native_ptr = null;
		}

		[SpecialName]
		public static unsafe ImagingFramework.NativeMetadata* op_MemberSelection(NativeHandle sptr)
		{
			return sptr.m_native_ptr;
		}

		public unsafe ImagingFramework.NativeMetadata* GetNativePointer()
		{
			return this.m_native_ptr;
		}

		public unsafe void reset()
		{
			this.reset(0L);
		}
	}
}
