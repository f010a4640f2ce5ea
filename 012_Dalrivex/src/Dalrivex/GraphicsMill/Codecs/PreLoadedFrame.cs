/*
 * Base class for frames whose pixels are already in memory. Each constructor wraps a native bitmap
 * pointer in a Bitmap, stores the index and name, and marks the bitmap as loaded. Public
 * properties take the frame lock and read the underscore-prefixed members, which answer from
 * m_pBitmap, m_intIndex and m_pName without locking. Position is fixed: Left and Top always return
 * 0 and ignore writes. SetBitmap and _SetBitmap do nothing, so the bitmap given at construction
 * stays in place.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public abstract class PreLoadedFrame : Frame
	{
		#region Public Members

		public override int Index
		{
			get
			{
				// Lock before try and Unlock in finally, so the lock is released even if the
				// underscore getter throws; every locked property below follows this shape.
				this.Lock();
				int index;
				try
				{
					index = this._Index;
				}
				finally
				{
					this.Unlock();
				}
				return index;
			}
		}

		public override string Name
		{
			get
			{
				string name = null;
				this.Lock();
				try
				{
					name = this._Name;
				}
				finally
				{
					this.Unlock();
				}
				return name;
			}
			set
			{
				string name = value;
				this.Lock();
				try
				{
					this._Name = name;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		public override int Width
		{
			get
			{
				this.Lock();
				int width;
				try
				{
					width = this._Width;
				}
				finally
				{
					this.Unlock();
				}
				return width;
			}
		}

		public override int Height
		{
			get
			{
				this.Lock();
				int height;
				try
				{
					height = this._Height;
				}
				finally
				{
					this.Unlock();
				}
				return height;
			}
		}

		public override PixelFormat PixelFormat
		{
			get
			{
				this.Lock();
				PixelFormat pixelFormat;
				try
				{
					pixelFormat = this._PixelFormat;
				}
				finally
				{
					this.Unlock();
				}
				return pixelFormat;
			}
		}

		public override ColorSpace ColorSpace
		{
			get
			{
				this.Lock();
				ColorSpace colorSpace;
				try
				{
					colorSpace = this._ColorSpace;
				}
				finally
				{
					this.Unlock();
				}
				return colorSpace;
			}
		}

		public override int BitsPerPixel
		{
			get
			{
				this.Lock();
				int bitsPerPixel;
				try
				{
					bitsPerPixel = this._BitsPerPixel;
				}
				finally
				{
					this.Unlock();
				}
				return bitsPerPixel;
			}
		}

		public override bool HasAlpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool hasAlpha;
				try
				{
					hasAlpha = this._HasAlpha;
				}
				finally
				{
					this.Unlock();
				}
				return hasAlpha;
			}
		}

		public override bool IsCmyk
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool isCmyk;
				try
				{
					isCmyk = this._IsCmyk;
				}
				finally
				{
					this.Unlock();
				}
				return isCmyk;
			}
		}

		public override bool IsGrayScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool isGrayScale;
				try
				{
					isGrayScale = this._IsGrayScale;
				}
				finally
				{
					this.Unlock();
				}
				return isGrayScale;
			}
		}

		public override bool IsRgb
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool isRgb;
				try
				{
					isRgb = this._IsRgb;
				}
				finally
				{
					this.Unlock();
				}
				return isRgb;
			}
		}

		public override bool IsExtended
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool isExtended;
				try
				{
					isExtended = this._IsExtended;
				}
				finally
				{
					this.Unlock();
				}
				return isExtended;
			}
		}

		public override bool IsIndexed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool isIndexed;
				try
				{
					isIndexed = this._IsIndexed;
				}
				finally
				{
					this.Unlock();
				}
				return isIndexed;
			}
		}

		public override float HorizontalResolution
		{
			get
			{
				float horizontalResolution = 0f;
				this.Lock();
				try
				{
					horizontalResolution = this._HorizontalResolution;
				}
				finally
				{
					this.Unlock();
				}
				return horizontalResolution;
			}
		}

		public override float VerticalResolution
		{
			get
			{
				float verticalResolution = 0f;
				this.Lock();
				try
				{
					verticalResolution = this._VerticalResolution;
				}
				finally
				{
					this.Unlock();
				}
				return verticalResolution;
			}
		}

		public override ColorProfile ColorProfile
		{
			get
			{
				ColorProfile colorProfile = null;
				this.Lock();
				try
				{
					colorProfile = this._ColorProfile;
				}
				finally
				{
					this.Unlock();
				}
				return colorProfile;
			}
		}

		/// <summary>
		/// Left and Top skip the lock because they return a constant 0 and their setters discard
		/// the value.
		/// </summary>
		public override int Left
		{
			get
			{
				int left = 0;
				return left;
			}
			set {}
		}

		public override int Top
		{
			get
			{
				int top = 0;
				return top;
			}
			set {}
		}

		/// <summary>
		/// A no-op, so the bitmap supplied at construction cannot be replaced through this call.
		/// </summary>
		public override void SetBitmap(Bitmap bitmap) {}

		#endregion //Public Members

		#region Constructor

		/// <summary>
		/// The IntPtr is cast to a native BitmapData pointer and wrapped in a new Bitmap. A bitmap
		/// reporting IsEmpty fails construction with BitmapEmptyException.
		/// </summary>
		protected internal unsafe PreLoadedFrame(IntPtr bitmap, int index, string name)
		{
			// flag becomes true only after every step succeeds. If anything throws, including the
			// empty check, finally calls IPdispose before the exception propagates.
			bool flag = false;
			try
			{
				this.m_intIndex = index;
				this.m_pName = name;
				this.m_pBitmap = new Bitmap((ImagingFramework.BitmapData*)((void*)bitmap));
				if (this.m_pBitmap == null || this.m_pBitmap.IsEmpty)
				{
					throw new BitmapEmptyException("pBitmap");
				}
				// Set only after the empty check passes, so a frame is never flagged loaded with
				// an empty bitmap.
				this.m_bBitmapLoaded = true;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					this.IPdispose();
				}
			}
		}

		/// <summary>
		/// Same steps as the named constructor, but with a null name, which _Name then returns.
		/// </summary>
		protected internal unsafe PreLoadedFrame(IntPtr bitmap, int index)
		{
			bool flag = false;
			try
			{
				this.m_intIndex = index;
				this.m_pName = null;
				this.m_pBitmap = new Bitmap((ImagingFramework.BitmapData*)((void*)bitmap));
				if (this.m_pBitmap == null || this.m_pBitmap.IsEmpty)
				{
					throw new BitmapEmptyException("pBitmap");
				}
				this.m_bBitmapLoaded = true;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					this.IPdispose();
				}
			}
		}

		#endregion //Constructor

		#region Private Members

		/// <summary>
		/// The underscore members read state directly with no lock; the public overrides above wrap
		/// them in Lock and Unlock.
		/// </summary>
		internal override int _Index
		{
			get {return this.m_intIndex;}
		}

		internal override string _Name
		{
			get {return this.m_pName;}
		}

		/// <summary>
		/// Size, pixel format, color data and resolution come from m_pBitmap at call time.
		/// </summary>
		internal override int _Width
		{
			get {return this.m_pBitmap.Width;}
		}

		internal override int _Height
		{
			get {return this.m_pBitmap.Height;}
		}

		internal override PixelFormat _PixelFormat
		{
			get {return this.m_pBitmap.PixelFormat;}
		}

		internal ColorSpace _ColorSpace
		{
			get {return this.m_pBitmap.ColorSpace;}
		}

		internal int _BitsPerPixel
		{
			get {return this.m_pBitmap.BitsPerPixel;}
		}

		internal bool _HasAlpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.HasAlpha;}
		}

		internal bool _IsCmyk
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.IsCmyk;}
		}

		internal bool _IsGrayScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.IsGrayScale;}
		}

		internal bool _IsRgb
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.IsRgb;}
		}

		internal bool _IsExtended
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.IsExtended;}
		}

		internal bool _IsIndexed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return this.m_pBitmap.IsIndexed;}
		}

		internal override float _HorizontalResolution
		{
			get {return this.m_pBitmap.HorizontalResolution;}
		}

		internal float _VerticalResolution
		{
			get {return this.m_pBitmap.VerticalResolution;}
		}

		internal override ColorProfile _ColorProfile
		{
			get {return this.m_pBitmap.ColorProfile;}
		}

		/// <summary>
		/// _Left and _Top mirror Left and Top: always 0, with writes ignored.
		/// </summary>
		internal override int _Left
		{
			get {return 0;}
			set {}
		}

		internal override int _Top
		{
			get {return 0;}
			set {}
		}

		internal override void _SetBitmap(Bitmap bitmap) {}

		/// <summary>
		/// Index given at construction; nothing in this class changes it afterwards.
		/// </summary>
		private int m_intIndex;

		/// <summary>
		/// Name given at construction; null when the two-argument constructor is used.
		/// </summary>
		private string m_pName;

		#endregion //Private Members
	}
}
