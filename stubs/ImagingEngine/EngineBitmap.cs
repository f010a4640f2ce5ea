// Stand-in for the native imaging engine, which is not served: a bitmap is a managed pixel buffer.
using System;
using System.Runtime.InteropServices;

namespace ImagingFramework
{
	/// <summary>A bitmap of the engine: size, pixel format code, stride, resolution and a pinned pixel buffer.</summary>
	public sealed class EngineBitmap : IDisposable
	{
		private byte[] _pixels = new byte[0];
		private GCHandle _pin;
		private Action _pendingWrite;

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int PixelFormat { get; private set; }
		public int Stride { get; private set; }
		public double DpiX { get; set; } = 72;
		public double DpiY { get; set; } = 72;
		public uint[] Palette { get; set; }

		public byte[] Pixels { get { Flush(); return _pixels; } }

		/// <summary>
		/// Sets the action that writes pixels drawn elsewhere (on a System.Drawing surface) back into
		/// the buffer: it runs once, before the buffer is next read.
		/// </summary>
		public void SetPendingWrite(Action write)
		{
			Flush();
			_pendingWrite = write;
		}

		/// <summary>Runs the pending write back, if any.</summary>
		public void Flush()
		{
			Action write = _pendingWrite;
			_pendingWrite = null;
			if (write != null)
				write();
		}

		/// <summary>Bits per pixel, read from the second byte of the pixel format code.</summary>
		public static int BitsPerPixel(int format)
		{
			return (format >> 8) & 0xFF;
		}

		public static int StrideFor(int width, int format)
		{
			return ((width * BitsPerPixel(format) + 31) / 32) * 4;
		}

		public void Allocate(int width, int height, int format)
		{
			if (width < 0 || height < 0)
				throw new ArgumentOutOfRangeException(width < 0 ? "width" : "height");
			Free();
			Width = width;
			Height = height;
			PixelFormat = format;
			Stride = StrideFor(width, format);
			_pixels = new byte[(long)Stride * height];
			_pin = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
		}

		public IntPtr Scan0
		{
			get { Flush(); return _pin.IsAllocated ? _pin.AddrOfPinnedObject() : IntPtr.Zero; }
		}

		public EngineBitmap Clone()
		{
			Flush();
			EngineBitmap copy = new EngineBitmap();
			copy.Allocate(Width, Height, PixelFormat);
			Buffer.BlockCopy(_pixels, 0, copy._pixels, 0, _pixels.Length);
			copy.DpiX = DpiX;
			copy.DpiY = DpiY;
			copy.Palette = Palette == null ? null : (uint[])Palette.Clone();
			return copy;
		}

		/// <summary>Moves the content of another bitmap into this one, leaving the other empty.</summary>
		public void TakeFrom(EngineBitmap other)
		{
			other.Flush();
			Free();
			_pixels = other._pixels; _pin = other._pin;
			Width = other.Width; Height = other.Height; PixelFormat = other.PixelFormat; Stride = other.Stride;
			DpiX = other.DpiX; DpiY = other.DpiY; Palette = other.Palette;
			other._pixels = new byte[0]; other._pin = default(GCHandle);
			other.Width = 0; other.Height = 0; other.Stride = 0;
		}

		private void Free()
		{
			_pendingWrite = null;
			if (_pin.IsAllocated)
				_pin.Free();
			_pixels = new byte[0];
		}

		public void Dispose()
		{
			Free();
			Width = 0; Height = 0; Stride = 0;
		}
	}
}
