// Stand-in for the native imaging engine, which is not served: graphics containers and graphics blocks held as managed objects.
using System;
using ImagingFramework;
using NativeLayouts;

namespace ImagingFramework
{
	/// <summary>The managed side of a graphics container block: its size, resolution, opacity and preferred pixel format.</summary>
	public sealed class EngineContainer
	{
		public float Width;
		public float Height;
		public double DpiX = 72;
		public double DpiY = 72;
		public double Opacity = 1;
		public int PreferredPixelFormat = EngineFormats.Format32bppArgb;
	}

	/// <summary>A container block as the drawing engine hands it out.</summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
	public struct Container { private IntPtr _handle; }
}

public static unsafe partial class NativeMethods
{
	public static void* Allocate(ulong size)
	{
		return Blocks.Allocate(size);
	}

	public static void Free(void* block, ulong size)
	{
		Blocks.Free(block);
	}

	public static void Delete(void* block, ulong size)
	{
		Blocks.Free(block);
	}

	/// <summary>Constructs a container handle sharing the container of the source handle, or a new container.</summary>
	public static NativeContainerHandle* CreateContainerHandle(NativeContainerHandle* memory, NativeContainerHandle* source)
	{
		EngineContainer container = source != null ? Blocks.Get<EngineContainer>(source) : null;
		Blocks.Set(memory, container ?? new EngineContainer());
		return memory;
	}

	/// <summary>Constructs a container handle of a new container of the size and resolution.</summary>
	public static NativeContainerHandle* CreateContainerHandle(NativeContainerHandle* memory, float width, float height, float dpiX, float dpiY)
	{
		Blocks.Set(memory, new EngineContainer { Width = width, Height = height, DpiX = dpiX, DpiY = dpiY });
		return memory;
	}

	public static void DestroyContainerHandle(NativeContainerHandle* handle)
	{
		Blocks.Set(handle, null);
	}

	public static Container* GetContainer(NativeContainerHandle* handle)
	{
		return (Container*)handle;
	}

	private static EngineContainer Of(Container* container)
	{
		return Blocks.Get<EngineContainer>(container) ?? throw new ObjectDisposedException("GraphicsContainer");
	}

	public static double GetDpiX(Container* container) { return Of(container).DpiX; }

	public static double GetWidth(Container* container) { return Of(container).Width; }

	public static double GetHeight(Container* container) { return Of(container).Height; }

	public static void SetSize(Container* container, float width, float height) { EngineContainer c = Of(container); c.Width = width; c.Height = height; }

	public static double GetDpiY(Container* container) { return Of(container).DpiY; }

	public static double GetOpacity(Container* container) { return Of(container).Opacity; }

	public static void SetOpacity(Container* container, float opacity) { Of(container).Opacity = opacity; }

	public static int GetPreferredPixelFormat(Container* container) { return Of(container).PreferredPixelFormat; }

	/// <summary>Closes the last figure of the path.</summary>
	public static void ClosePolygon(agg.path_storage* path)
	{
		path->CloseFigure(0);
	}

	public static ImagingFramework.Drawing.Graphics* GetIfwGraphics(NativeBlock004* block)
	{
		return (ImagingFramework.Drawing.Graphics*)block;
	}

	public static void DestroyGraphics(NativeGraphicsHandle* graphics)
	{
		Blocks.Release(graphics);
	}
}

public static unsafe partial class Module1
{
	/// <summary>Destroys a drawing item block.</summary>
	public static void DestroyItemHandle(NativeItemHandle* item)
	{
		Blocks.Release(item);
	}
}

public static unsafe partial class NativeMethods
{
	/// <summary>Releases the image a resolver put in an image block.</summary>
	public static void ReleaseImage(NativeImageHandle* image)
	{
		Blocks.Release(image);
	}

	/// <summary>Releases the container a resolver put in a container block.</summary>
	public static void ReleaseGC(NativeContainerHandle* container)
	{
		Blocks.Set(container, null);
	}
}

public static unsafe partial class NativeMethods
{
	/// <summary>Makes a container block refer to the container of another.</summary>
	public static void SetGC(NativeContainerHandle* target, NativeContainerHandle* source)
	{
		Blocks.Set(target, Blocks.Get<EngineContainer>(source));
	}

	/// <summary>Creates a memory COM stream in the block; returns 0.</summary>
	public static int CreateStreamOnHGlobal(IntPtr memory, bool deleteOnRelease, IntPtr* stream)
	{
		Blocks.Set(stream, new System.IO.MemoryStream());
		return 0;
	}

	/// <summary>Creates a COM stream over a temporary file, deleted when closed, in the block; returns 0.</summary>
	public static int NewTempFile(IntPtr stream)
	{
		string path = System.IO.Path.Combine(ImagingHelper.TempPath, System.IO.Path.GetRandomFileName());
		Blocks.Set((void*)stream, new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 16384, System.IO.FileOptions.DeleteOnClose));
		return 0;
	}
}
