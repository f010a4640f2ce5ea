// Stand-in for the native imaging engine, which is not served: the module's entry points work on managed objects held in native blocks.
using System;
using System.Collections.Generic;
using System.Threading;
using ImagingFramework;
using NativeLayouts;

/// <summary>Entry points of the engine module.</summary>
public static unsafe partial class Module1
{
	public static void* @new(ulong size)
	{
		return Blocks.Allocate(size);
	}

	public static void delete(void* block, ulong size)
	{
		Blocks.Free(block);
	}

	public static void delete(void* block)
	{
		Blocks.Free(block);
	}

	#region Bitmap data

	/// <summary>Constructs empty bitmap data in place.</summary>
	public static BitmapData* ConstructBitmapData(BitmapData* data, ContextId context)
	{
		Blocks.Set(data, new EngineBitmap());
		return data;
	}

	/// <summary>Constructs bitmap data in place as a copy of the source data.</summary>
	public static BitmapData* ConstructBitmapData(BitmapData* data, ContextId context, BitmapData* source)
	{
		EngineBitmap src = Blocks.Get<EngineBitmap>(source);
		Blocks.Set(data, src != null ? src.Clone() : new EngineBitmap());
		return data;
	}

	/// <summary>Constructs a bitmap handle that owns the data.</summary>
	public static NativeBitmapHandle* ConstructBitmapHandle(NativeBitmapHandle* handle, BitmapData* data)
	{
		*(BitmapData**)handle = data;
		return handle;
	}

	/// <summary>Gets the data a bitmap handle owns.</summary>
	public static BitmapData* GetBitmapData(NativeBitmapHandle* handle)
	{
		return *(BitmapData**)handle;
	}

	/// <summary>Gets the image parameters of a bitmap handle.</summary>
	public static BitmapData* GetImageParams(NativeBitmapHandle* handle)
	{
		return *(BitmapData**)handle;
	}

	/// <summary>Destroys the data a bitmap handle owns.</summary>
	public static void DestroyBitmapData(NativeBitmapHandle* handle)
	{
		BitmapData* data = *(BitmapData**)handle;
		if (data != null)
		{
			Blocks.Release(data);
			Blocks.Free(data);
			*(BitmapData**)handle = null;
		}
	}

	/// <summary>Swaps the data of two bitmap handles.</summary>
	public static void SwapBitmapData(NativeBitmapHandle* a, NativeBitmapHandle* b)
	{
		BitmapData* t = *(BitmapData**)a;
		*(BitmapData**)a = *(BitmapData**)b;
		*(BitmapData**)b = t;
	}

	public static ContextId GetContextId(uint appDomainId)
	{
		return new ContextId(appDomainId);
	}

	private static EngineBitmap Bitmap(void* p)
	{
		return Blocks.Get<EngineBitmap>(p) ?? throw new ObjectDisposedException("Bitmap");
	}

	private static double ToUnit(double dpi, LinearUnit unit)
	{
		switch (unit)
		{
			case LinearUnit.lu_Centimeter: return dpi / 2.54;
			case LinearUnit.lu_Millimeter: return dpi / 25.4;
			case LinearUnit.lu_Point: return dpi / 72.0;
			default: return dpi;
		}
	}

	/// <summary>Width in pixels.</summary>
	public static uint GetWidth(ImageParams* p) { return (uint)Bitmap(p).Width; }

	/// <summary>Height in pixels.</summary>
	public static uint GetHeight(ImageParams* p) { return (uint)Bitmap(p).Height; }

	/// <summary>Horizontal resolution per unit.</summary>
	public static double GetDpiX(ImageParams* p, LinearUnit unit) { return ToUnit(Bitmap(p).DpiX, unit); }

	/// <summary>Vertical resolution per unit.</summary>
	public static double GetDpiY(ImageParams* p, LinearUnit unit) { return ToUnit(Bitmap(p).DpiY, unit); }

	/// <summary>Sets the horizontal resolution per unit.</summary>
	public static void SetDpiX(BitmapData* p, float value, LinearUnit unit) { Bitmap(p).DpiX = value / ToUnit(1.0, unit); }

	/// <summary>Sets the vertical resolution per unit.</summary>
	public static void SetDpiY(BitmapData* p, float value, LinearUnit unit) { Bitmap(p).DpiY = value / ToUnit(1.0, unit); }

	/// <summary>Pixel format code.</summary>
	public static int GetPixelFormat(BitmapData* p) { return Bitmap(p).PixelFormat; }

	/// <summary>Stride in bytes.</summary>
	public static uint GetStride(BitmapData* p) { return (uint)Bitmap(p).Stride; }

	/// <summary>Address of the first scan line.</summary>
	public static void* GetScan0(BitmapData* p) { return (void*)Bitmap(p).Scan0; }

	#endregion

	#region Value blocks

	/// <summary>Copies a fixed-size block.</summary>
	public static void CopyBlock<T>(T* target, T* source) where T : unmanaged
	{
		*target = *source;
	}

	/// <summary>Releases a fixed-size block.</summary>
	public static void ReleaseBlock<T>(T* block) where T : unmanaged
	{
		Blocks.Release(block);
	}

	#endregion

	#region Win32 synchronisation

	private static readonly Dictionary<IntPtr, WaitHandle> s_handles = new Dictionary<IntPtr, WaitHandle>();
	private static long s_nextHandle = 0x100;

	private static void* Register(WaitHandle handle)
	{
		lock (s_handles)
		{
			IntPtr key = (IntPtr)(s_nextHandle += 4);
			s_handles[key] = handle;
			return (void*)key;
		}
	}

	private static WaitHandle Lookup(void* handle)
	{
		lock (s_handles)
		{
			WaitHandle h;
			return s_handles.TryGetValue((IntPtr)handle, out h) ? h : null;
		}
	}

	public static void* CreateEventW(void* attributes, int manualReset, int initialState, void* name)
	{
		return Register(new EventWaitHandle(initialState != 0, manualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));
	}

	public static void* CreateEventW(int attributes, int manualReset, int initialState, int name)
	{
		return CreateEventW(null, manualReset, initialState, null);
	}

	public static void* CreateMutexW(int attributes, int initialOwner, int name)
	{
		return Register(new Mutex(initialOwner != 0));
	}

	public static void* CreateSemaphoreW(int attributes, int initialCount, int maximumCount, int name)
	{
		return Register(new Semaphore(initialCount, maximumCount));
	}

	public static int SetEvent(void* handle)
	{
		return (Lookup(handle) as EventWaitHandle)?.Set() == true ? 1 : 0;
	}

	public static int ResetEvent(void* handle)
	{
		return (Lookup(handle) as EventWaitHandle)?.Reset() == true ? 1 : 0;
	}

	public static int ReleaseMutex(void* handle)
	{
		Mutex m = Lookup(handle) as Mutex;
		if (m == null)
			return 0;
		m.ReleaseMutex();
		return 1;
	}

	public static int ReleaseSemaphore(void* handle, int count, int* previous)
	{
		Semaphore s = Lookup(handle) as Semaphore;
		if (s == null)
			return 0;
		int prev = s.Release(count);
		if (previous != null)
			*previous = prev;
		return 1;
	}

	/// <summary>Waits for a handle; returns 0 when signalled, 258 on time-out, 0xFFFFFFFF for a bad handle.</summary>
	public static uint WaitForSingleObject(void* handle, uint milliseconds)
	{
		WaitHandle h = Lookup(handle);
		if (h == null)
			return 0xFFFFFFFF;
		int timeout = milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds;
		return h.WaitOne(timeout) ? 0u : 258u;
	}

	public static int CloseHandle(void* handle)
	{
		WaitHandle h;
		lock (s_handles)
		{
			if (!s_handles.TryGetValue((IntPtr)handle, out h))
				return 0;
			s_handles.Remove((IntPtr)handle);
		}
		h.Dispose();
		return 1;
	}

	#endregion
}
