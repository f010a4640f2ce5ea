// Stand-in for the native imaging engine, which is not served: native blocks hold a handle to a managed object.
using System;
using System.Runtime.InteropServices;

namespace ImagingFramework
{
	/// <summary>Stores managed objects in native blocks as GC handles.</summary>
	public static unsafe class Blocks
	{
		public static void* Allocate(ulong size)
		{
			IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 8ul));
			byte* b = (byte*)p;
			for (ulong i = 0; i < Math.Max(size, 8ul); i++)
				b[i] = 0;
			return (void*)p;
		}

		public static void Free(void* p)
		{
			if (p != null)
				Marshal.FreeHGlobal((IntPtr)p);
		}

		public static void Set(void* block, object value)
		{
			IntPtr* slot = (IntPtr*)block;
			if (*slot != IntPtr.Zero)
				GCHandle.FromIntPtr(*slot).Free();
			*slot = value == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(value));
		}

		public static T Get<T>(void* block) where T : class
		{
			if (block == null)
				return null;
			IntPtr slot = *(IntPtr*)block;
			return slot == IntPtr.Zero ? null : GCHandle.FromIntPtr(slot).Target as T;
		}

		public static void Release(void* block)
		{
			if (block == null)
				return;
			object o = Get<object>(block);
			Set(block, null);
			(o as IDisposable)?.Dispose();
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 304)]
	public struct BitmapData { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct ImageParams { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct ImageDecoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct ImageEncoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct PngDecoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct BmpDecoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct PngFrame { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct EpsDecoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct TgaDecoder { private IntPtr _handle; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct WebPDecoder { private IntPtr _handle; }

	/// <summary>The kind of a WebP frame.</summary>
	public enum WebPFormat
	{
		Lossy = 0,
		Lossless = 1
	}

	/// <summary>Refers to a frame block of a decoder.</summary>
	public unsafe struct FramePtr
	{
		private void* _p;

		public FramePtr(void* p)
		{
			_p = p;
		}

		public void* get()
		{
			return _p;
		}
	}

	/// <summary>Identifies the application domain the engine works for.</summary>
	public struct ContextId
	{
		public uint Id;

		public ContextId(uint id)
		{
			Id = id;
		}
	}

	public enum LinearUnit
	{
		lu_Inch = 0,
		lu_Centimeter = 1,
		lu_Millimeter = 2,
		lu_Point = 3,
		lu_Pixel = 4
	}

	public enum FeatureCounter
	{
		Counter_LibInstance = 0
	}
}

namespace NativeLayouts
{
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeBitmapHandle { private IntPtr _data; }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct NativeElement { private IntPtr _handle; }
}

namespace NativeLayouts
{
	/// <summary>The encoder block of a writer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct IfwEncoder { private IntPtr _handle; }
}

/// <summary>The root interface of COM objects, as the engine holds it.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct IUnknown { private IntPtr _vtable; }
