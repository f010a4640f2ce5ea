/*
 * Exposes a rectangular view of bitmap pixel data that is backed by a native imaging structure.
 * Each public member first locks this object and the source bitmap. It then reads or changes data
 * through an underscore-prefixed member that takes no locks, and it unlocks in a finally block.
 * The unlocked members read size, stride, pixel format and the first-row pointer from the native
 * structure on each call instead of caching them. All of those reads go through
 * _InternalBitmapData, so they fail once the object is disposed.
 */
using System;
using Dalrivex.GraphicsMill.Imaging;
using Dalrivex.GraphicsMill.Drawing;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill
{
	public partial class BitmapData : LockableObject
	{
		// Private: Fields

		private int m_intLeft;
		/// <summary>
		/// Left and Top report these stored offsets directly, while every other dimension is read
		/// from the native structure.
		/// </summary>
		private int m_intTop;
		/// <summary>
		/// The bitmap this data belongs to; Lock and Unlock tolerate it being null and skip it.
		/// </summary>
		private Bitmap m_pSourceBitmap;
		/// <summary>
		/// Read only through _InternalBitmapData, which checks for disposal first.
		/// </summary>
		private unsafe ImagingFramework.BitmapData* m_pInternalBitmapData;
		private unsafe ImagingFramework.PixelWalker* m_pPixelWalker;

		// Public: Methods

		public override void Dispose()
		{
			base.Dispose();
		}

		public override void Lock()
		{
			// This object is locked before its source bitmap, and Unlock releases them in the
			// reverse order.
			base.Lock();
			if (this.m_pSourceBitmap != null)
			{
				this.m_pSourceBitmap.Lock();
			}
		}

		public override void Unlock()
		{
			// The source bitmap is released before this object, mirroring the order used by Lock.
			if (this.m_pSourceBitmap != null)
			{
				this.m_pSourceBitmap.Unlock();
			}
			base.Unlock();
		}

		// Public: Properties

		public int Left
		{
			get
			{
				int intLeft;

				// Every public getter and method uses this pattern, so an exception in the
				// unlocked read still releases both locks.
				this.Lock();
				try
				{
					intLeft = this._Left;
				}
				finally
				{
					this.Unlock();
				}
				return intLeft;
			}
		}

		public int Top
		{
			get
			{
				int intTop;

				this.Lock();
				try
				{
					intTop = this._Top;
				}
				finally
				{
					this.Unlock();
				}
				return intTop;
			}
		}

		public int Width
		{
			get
			{
				int intWidth;

				this.Lock();
				try
				{
					intWidth = this._Width;
				}
				finally
				{
					this.Unlock();
				}
				return intWidth;
			}
		}

		public int Height
		{
			get
			{
				int intHeight;

				this.Lock();
				try
				{
					intHeight = this._Height;
				}
				finally
				{
					this.Unlock();
				}
				return intHeight;
			}
		}

		public int BitsPerPixel
		{
			get
			{
				int intBitsPerPixel;

				this.Lock();
				try
				{
					intBitsPerPixel = this._BitsPerPixel;
				}
				finally
				{
					this.Unlock();
				}
				return intBitsPerPixel;
			}
		}

		public int MemoryUsed
		{
			get
			{
				int intMemoryUsed;

				this.Lock();
				try
				{
					intMemoryUsed = this._MemoryUsed;
				}
				finally
				{
					this.Unlock();
				}
				return intMemoryUsed;
			}
		}

		public PixelFormat PixelFormat
		{
			get
			{
				PixelFormat _PixelFormat;
				PixelFormat ePixelFormat;

				this.Lock();
				try
				{
					_PixelFormat = this._PixelFormat;
				}
				finally
				{
					this.Unlock();
				}
				ePixelFormat = _PixelFormat;
				return ePixelFormat;
			}
		}

		public ColorSpace ColorSpace
		{
			get
			{
				ColorSpace _ColorSpace;
				ColorSpace eColorSpace;

				this.Lock();
				try
				{
					_ColorSpace = this._ColorSpace;
				}
				finally
				{
					this.Unlock();
				}
				eColorSpace = _ColorSpace;
				return eColorSpace;
			}
		}

		public int Stride
		{
			get
			{
				int intStride;

				this.Lock();
				try
				{
					intStride = this._Stride;
				}
				finally
				{
					this.Unlock();
				}
				return intStride;
			}
		}

		public IntPtr Scan0
		{
			get
			{
				IntPtr Scan0;

				Scan0 = new System.IntPtr(0U);
				this.Lock();
				try
				{
					// _Scan0 validates the source bitmap's license key before returning the
					// pointer, so this getter can throw.
					Scan0 = this._Scan0;
				}
				finally
				{
					this.Unlock();
				}
				return Scan0;
			}
		}

		public Bitmap Bitmap
		{
			get
			{
				Bitmap _Bitmap;

				_Bitmap = null;
				this.Lock();
				try
				{
					_Bitmap = this._Bitmap;
				}
				finally
				{
					this.Unlock();
				}
				return _Bitmap;
			}
		}

		public Bitmap GetEmptyMask()
		{
			Bitmap _GetEmptyMask;

			_GetEmptyMask = null;
			this.Lock();
			try
			{
				_GetEmptyMask = this._GetEmptyMask();
			}
			finally
			{
				this.Unlock();
			}
			return _GetEmptyMask;
		}

		public void Import(int[,,] array)
		{
			// Changing is raised before locking and Changed after unlocking, so handlers run
			// outside this object's lock; if _Import throws, Changed is not raised.
			this.m_pSourceBitmap._RaiseChangingEvent(BitmapChange.ImportData);
			this.Lock();
			try
			{
				this._Import(array);
			}
			finally
			{
				this.Unlock();
			}
			this.m_pSourceBitmap._RaiseChangedEvent(BitmapChange.ImportData);
		}

		public int[,,] Export()
		{
			int[,,] _Export;

			_Export = null;
			this.Lock();
			try
			{
				_Export = this._Export();
			}
			finally
			{
				this.Unlock();
			}
			return _Export;
		}

		public Color GetPixel(int x, int y)
		{
			Color _GetPixel;

			_GetPixel = null;
			this.Lock();
			try
			{
				_GetPixel = this._GetPixel(x, y);
			}
			finally
			{
				this.Unlock();
			}
			return _GetPixel;
		}

		public void SetPixel(int x, int y, Color color)
		{
			this.Lock();
			try
			{
				this._SetPixel(x, y, color);
			}
			finally
			{
				this.Unlock();
			}
		}

		public void SaveToClipboard()
		{
			this.Lock();
			try
			{
				this._SaveToClipboard();
			}
			finally
			{
				this.Unlock();
			}
		}

		// Internal: Properties

		internal unsafe ImagingFramework.BitmapData* InternalBitmapData
		{
			get
			{
				ImagingFramework.BitmapData* pInternalBitmapData;

				this.Lock();
				try
				{
					pInternalBitmapData = this._InternalBitmapData;
				}
				finally
				{
					this.Unlock();
				}
				return pInternalBitmapData;
			}
		}

		// Internal: Properties (Unlocked)

		internal int _Left
		{
			get
			{
				int intLeft;
				intLeft = (this.m_intLeft);
				return intLeft;
			}
		}
		internal int _Top
		{
			get
			{
				int intTop;
				intTop = (this.m_intTop);
				return intTop;
			}
		}
		internal unsafe int _Width
		{
			get
			{
				int intWidth;
				// The native width is cast to int, as are the native height and stride.
				intWidth = (int)(ImagingFramework.GetBitmapDataWidth(this._InternalBitmapData));
				return intWidth;
			}
		}
		internal unsafe int _Height
		{
			get
			{
				int intHeight;
				intHeight = (int)(ImagingFramework.GetBitmapDataHeight(this._InternalBitmapData));
				return intHeight;
			}
		}
		internal int _BitsPerPixel
		{
			get
			{
				int intBitsPerPixel;
				// Derived from the pixel format rather than stored, for example by way of the
				// native format code and then the managed enum.
				intBitsPerPixel = (PixelFormatUtils.BitsPerPixel(this._PixelFormat));
				return intBitsPerPixel;
			}
		}
		internal int _MemoryUsed
		{
			get
			{
				int intMemoryUsed;
				// Stride times height, so any padding counted in each row's stride is included: a
				// stride of 1200 bytes and 100 rows gives 120000.
				intMemoryUsed = (this._Stride * this._Height);
				return intMemoryUsed;
			}
		}
		internal unsafe PixelFormat _PixelFormat
		{
			get
			{
				PixelFormat ePixelFormat;
				// The native format code is converted to the managed PixelFormat enum, and
				// _BitsPerPixel and _ColorSpace are derived from the result.
				ePixelFormat = (ImagingFramework.ToPixelFormat(ImagingFramework.GetBitmapDataPixelFormat(this._InternalBitmapData)));
				return ePixelFormat;
			}
		}
		internal ColorSpace _ColorSpace
		{
			get
			{
				ColorSpace eColorSpace;
				eColorSpace = (PixelFormatUtils.ColorSpace(this._PixelFormat));
				return eColorSpace;
			}
		}
		internal unsafe int _Stride
		{
			get
			{
				int intStride;
				intStride = (int)(ImagingFramework.GetBitmapDataStride(this._InternalBitmapData));
				return intStride;
			}
		}
		internal unsafe IntPtr _Scan0
		{
			get
			{
				// The license is checked before the raw pixel pointer is handed out.
				this.m_pSourceBitmap._ValidateLicenseKey();
				IntPtr Scan0;
				IntPtr Scan1;
				Scan0 = new IntPtr(ImagingFramework.GetBitmapDataScan0(this._InternalBitmapData));
				Scan1 = Scan0;
				return Scan1;
			}
		}
		internal Bitmap _Bitmap
		{
			get
			{
				Bitmap _Bitmap;
				_Bitmap = (this.m_pSourceBitmap);
				return _Bitmap;
			}
		}
		internal unsafe ImagingFramework.BitmapData* _InternalBitmapData
		{
			get
			{
				// Every native-backed property passes through here, so any use after Dispose
				// throws ObjectDisposedException.
				if (this._IsDisposed)
				{
					throw new ObjectDisposedException("BitmapData");
				}
				return this.m_pInternalBitmapData;
			}
		}

		// Internal: Methods (Unlocked)

		internal Bitmap _GetEmptyMask()
		{
			GdiGraphics _GdiGraphics;
			Bitmap Mask0;

			_GdiGraphics = null;
			Mask0 = default(Bitmap);
			// The mask matches this data's width and height in 8-bit grayscale and is cleared to
			// black; the graphics object is disposed even if Clear throws, and the caller owns the
			// returned bitmap.
			Mask0 = new Bitmap(this._Width, this._Height, Dalrivex.GraphicsMill.PixelFormat.Format8bppGrayScale);
			_GdiGraphics = new GdiGraphics(Mask0);
			try
			{
				_GdiGraphics.Clear(Color.FromRgb(0, 0, 0));
			}
			finally
			{
				_GdiGraphics.Dispose();
			}
			return Mask0;
		}
		internal void _LockWithoutBitmap()
		{
			// Takes only this object's lock and leaves the source bitmap's lock untouched, unlike
			// Lock.
			base.Lock();
		}
		internal void _UnlockWithoutBitmap()
		{
			base.Unlock();
		}
		internal void _PreserveScaleFactor(ref int width, ref int height)
		{
			// Passes this data's current width and height ahead of the caller's values, which the
			// call receives by reference and may overwrite.
			this.PreserveScaleFactor(this._Width, this._Height, ref width, ref height);
		}
	}
}
