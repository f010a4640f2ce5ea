// Stand-in for the native imaging engine, which is not served: the blocks of the drawing engine, each holding a managed object.
using System;
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>A brush block of the drawing engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeBrushHandle { private IntPtr _handle; }

	/// <summary>A font registry block of the drawing engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeFontRegistryHandle { private IntPtr _handle; }

	/// <summary>A text frame list block of the text engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeTextFramesHandle { private IntPtr _handle; }

	/// <summary>A font block of the text engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct ll { private IntPtr _handle; }
}

namespace NativeLayouts
{
	/// <summary>A graphics container block of the drawing engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeContainerHandle { private IntPtr _handle; }

	/// <summary>A drawing item block of a graphics container.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeItemHandle { private IntPtr _handle; }

	/// <summary>A graphics block of the drawing engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeGraphicsHandle { private IntPtr _handle; }

	/// <summary>An effect block of the drawing engine.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeEffectHandle { private IntPtr _handle; }

	/// <summary>A font registry block of the text engine; the managed registry keeps the fonts.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public unsafe struct NativeFontRegistry
	{
		private IntPtr _handle;

		public static NativeFontRegistry* Create()
		{
			return (NativeFontRegistry*)ImagingFramework.Blocks.Allocate(16);
		}

		public static void Delete(NativeFontRegistry* registry)
		{
			ImagingFramework.Blocks.Release(registry);
			ImagingFramework.Blocks.Free(registry);
		}

		public void Clear()
		{
		}
	}

	/// <summary>A graphics block as the engine's interface hands it out.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeBlock004 { private IntPtr _handle; }
}

namespace ImagingFramework
{
	/// <summary>Brush settings a brush exports to the renderer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 64)]
	public struct BrushSettings
	{
		public int brushType;
		public int foregroundColor;
		public int backgroundColor;
		public int hatchStyle;
		public int transparentBackground;
		public int fillMode;
	}
}

namespace NativeLayouts
{
	/// <summary>An image block a resolver fills for the SVG and IDML decoders.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeImageHandle { private IntPtr _handle; }

	/// <summary>The image parameters block of a custom decoder.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeImageParams { private IntPtr _handle; }

	/// <summary>A stripe of pixels a custom decoder or encoder exchanges.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeBitmap { private IntPtr _handle; }

	/// <summary>The decoder block of a custom reader.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct NativeImageDecoder { private IntPtr _handle; }
}

namespace ImagingFramework
{
	/// <summary>The order in which a custom decoder delivers its rows.</summary>
	public enum BottomTopOrder
	{
		TopDown = 0,
		BottomUp = 1
	}
}
