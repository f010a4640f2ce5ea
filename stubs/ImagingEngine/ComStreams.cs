// Stand-in for the native imaging engine, which is not served: COM streams of the engine over managed streams, and its affine matrix.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ATL
{
	/// <summary>A COM stream of the engine; p refers to the managed stream.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public unsafe struct IComStream { public void* p; }

	public static unsafe class ComStreams
	{
		/// <summary>Creates a COM stream block over a managed stream.</summary>
		public static IComStream* Create(Stream stream)
		{
			IComStream* p = (IComStream*)ImagingFramework.Blocks.Allocate(8);
			ImagingFramework.Blocks.Set(p, stream);
			return p;
		}

		/// <summary>Gets the managed stream the p of a COM stream refers to.</summary>
		public static Stream FromPointer(IntPtr p)
		{
			return (Stream)System.Runtime.InteropServices.GCHandle.FromIntPtr(p).Target;
		}

		public static Stream GetStream(IComStream* stream)
		{
			return ImagingFramework.Blocks.Get<Stream>(stream) ?? throw new ArgumentNullException("stream");
		}
	}
}

namespace agg
{
	/// <summary>An affine matrix: sx, shy, shx, sy, tx, ty.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct trans_affine
	{
		public double sx, shy, shx, sy, tx, ty;
	}
}
