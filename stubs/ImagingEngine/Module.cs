// Stand-in for the native imaging engine, which is not served: the module functions the EPS writer calls.
using System;
using ImagingFramework;

namespace Dalrivex.GraphicsMill
{
	/// <summary>Functions of the engine module the writers of vector formats call.</summary>
	public static unsafe class Module
	{
		public static void* New(ulong size)
		{
			return Blocks.Allocate(size);
		}

		public static void Delete(void* block, ulong size)
		{
			Blocks.Release(block);
			Blocks.Free(block);
		}

		public static ContextId GetContextId(uint appDomainId)
		{
			return new ContextId(appDomainId);
		}

		/// <summary>Constructs an EPS encoder of the page size and resolution in the block.</summary>
		public static EpsEncoder* ConstructEpsEncoder(EpsEncoder* block, uint width, uint height, double dpiX, double dpiY, ContextId context)
		{
			Blocks.Set(block, new EngineEncoder("EPS", width, height, dpiX, dpiY));
			return block;
		}
	}
}

namespace ImagingFramework
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	public struct EpsEncoder { private IntPtr _handle; }

	/// <summary>An encoder of a format the engine writes itself; the stand-in names the format and refuses to encode it.</summary>
	public sealed class EngineEncoder
	{
		public EngineEncoder(string format, uint width, uint height, double dpiX, double dpiY)
		{
			Format = format;
			Width = width;
			Height = height;
			DpiX = dpiX;
			DpiY = dpiY;
		}

		public string Format { get; private set; }
		public uint Width { get; private set; }
		public uint Height { get; private set; }
		public double DpiX { get; private set; }
		public double DpiY { get; private set; }
	}
}

public static unsafe partial class ImagingHelper
{
	/// <summary>Gets the format of an encoder block.</summary>
	public static string EncoderFormat(ImageEncoder* encoder)
	{
		EngineEncoder e = Blocks.Get<EngineEncoder>(encoder);
		return e == null ? null : e.Format;
	}
}
