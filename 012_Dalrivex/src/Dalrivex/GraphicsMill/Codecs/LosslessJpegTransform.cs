/*
 * Exposes a lossless JPEG transform backed by a native object in m_pInternalTransform, with the
 * SyncHandler lock around every public entry point. Each public method or property calls Lock,
 * delegates to its underscore-prefixed counterpart, and calls Unlock in a finally block, so the
 * lock is released even when the inner call throws. Metadata such as Exif, Iptc, Xmp, Adobe
 * resources and the color profile is cached in fields and loaded on first read; setters replace
 * the cached value. Applying the transform first requires an opened transform, then records the
 * destination (a file name or a wrapped stream) and starts m_pThread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed partial class LosslessJpegTransform : SyncHandler, IMetadataWriteSupport, IMetadataReadSupport
	{
		private IntPtr m_objSrcStreamWrapper;

		private StreamWrapper m_pSrcStreamWrapper;

		/// <summary>
		/// Null after a stream-destination call and the path after a file-destination call, so it
		/// always reflects the latest InternalApplyTransform.
		/// </summary>
		private string m_pDestFileName;

		/// <summary>
		/// IUnknown pointer from Marshal.GetIUnknownForObject for m_pDestStreamWrapper, giving
		/// native code a COM view of the destination stream.
		/// </summary>
		private IntPtr m_objDestStreamWrapper;

		private StreamWrapper m_pDestStreamWrapper;

		/// <summary>
		/// Native transform handle; IsOpened and GetXmp take it as their argument.
		/// </summary>
		private unsafe ImagingFramework.LosslessJpegTransform* m_pInternalTransform;

		/// <summary>
		/// Cached XMP text. Null means not loaded yet or absent, and _Xmp tries loading again on
		/// each read while it stays null.
		/// </summary>
		private string m_pXmpString;

		private ColorProfile m_pColorProfile;
		
		#region Public Members

		public void Open(Stream stream)
		{
			// Lock comes before try, so Unlock in finally runs only once the lock was taken; the
			// same shape repeats in every public member below.
			this.Lock();
			try
			{
				this._Open(stream);
			}
			finally
			{
				this.Unlock();
			}
		}

		public void Open(string fileName)
		{
			this.Lock();
			try
			{
				this._Open(fileName);
			}
			finally
			{
				this.Unlock();
			}
		}

		public void Close()
		{
			this.Lock();
			try
			{
				this._Close();
			}
			finally
			{
				this.Unlock();
			}
		}

		#endregion //Public Members

		#region Properties

		public bool Opened
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool opened;
				try
				{
					opened = this._Opened;
				}
				finally
				{
					this.Unlock();
				}
				return opened;
			}
		}

		public ExifDictionary Exif
		{
			get
			{
				ExifDictionary exif = null;
				this.Lock();
				try
				{
					exif = this._Exif;
				}
				finally
				{
					this.Unlock();
				}
				return exif;
			}
			set
			{
				ExifDictionary exif = value;
				this.Lock();
				try
				{
					this._Exif = exif;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		public IptcDictionary Iptc
		{
			get
			{
				IptcDictionary iptc = null;
				this.Lock();
				try
				{
					iptc = this._Iptc;
				}
				finally
				{
					this.Unlock();
				}
				return iptc;
			}
			set
			{
				IptcDictionary iptc = value;
				this.Lock();
				try
				{
					this._Iptc = iptc;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		public string Xmp
		{
			get
			{
				string xmp = null;
				this.Lock();
				try
				{
					xmp = this._Xmp;
				}
				finally
				{
					this.Unlock();
				}
				return xmp;
			}
			set
			{
				string xmp = value;
				this.Lock();
				try
				{
					this._Xmp = xmp;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		public AdobeResourceDictionary AdobeResources
		{
			get
			{
				AdobeResourceDictionary adobeResources = null;
				this.Lock();
				try
				{
					adobeResources = this._AdobeResources;
				}
				finally
				{
					this.Unlock();
				}
				return adobeResources;
			}
			set
			{
				AdobeResourceDictionary adobeResources = value;
				this.Lock();
				try
				{
					this._AdobeResources = adobeResources;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		public ColorProfile ColorProfile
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
			set
			{
				ColorProfile colorProfile = value;
				this.Lock();
				try
				{
					this._ColorProfile = colorProfile;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		#endregion //Properties

		#region FetchProperties

		/// <summary>
		/// Aligns a bitmap-sized rectangle placed at offset, using Patch mode through the internal
		/// overload.
		/// </summary>
		public Rectangle AlignToSampleSize(Point offset, Bitmap bitmap)
		{
			Rectangle rect = new Rectangle();
			this.Lock();
			try
			{
				rect = this._AlignToSampleSize(offset, bitmap);
			}
			finally
			{
				this.Unlock();
			}
			return rect;
		}

		public Rectangle AlignToSampleSize(Rectangle rectangle, JpegAlignToSampleSizeMode mode)
		{
			Rectangle rect = new Rectangle();
			this.Lock();
			try
			{
				rect = this._AlignToSampleSize(rectangle, mode);
			}
			finally
			{
				this.Unlock();
			}
			return rect;
		}

		/// <summary>
		/// Reads _SampleSize under the lock like the other properties.
		/// </summary>
		public int SampleSize
		{
			get
			{
				this.Lock();
				int num;
				try
				{
					num = this._SampleSize;
				}
				finally
				{
					this.Unlock();
				}
				return num;
			}
		}

		#endregion //FetchProperties

		#region FetchMethods

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsTrimmingRequired(RotateFlipType rotateFlipType)
		{
			this.Lock();
			bool flag;
			try
			{
				flag = this._IsTrimmingRequired(rotateFlipType);
			}
			finally
			{
				this.Unlock();
			}
			return flag;
		}

		#endregion //FetchMethods

		#region Private Members
		
		internal unsafe bool _Opened
		{
			// Opened only when the native call returns exactly 1; any other value, including other
			// nonzero ones, reads as false.
			[return: MarshalAs(UnmanagedType.U1)]
			get {return (NativeMethods.IsOpened(this.m_pInternalTransform) == 1);}
		}

		internal ExifDictionary _Exif
		{
			get
			{
				// Loads only when nothing is cached, so a value set earlier is returned as is; if
				// LoadExif leaves the field null, the next read loads again. The Iptc, Adobe
				// resource and color profile getters follow the same rule.
				if (this.m_pExif == null)
				{
					this.LoadExif();
				}
				return this.m_pExif;
			}
			set {this.m_pExif = value;}
		}

		internal IptcDictionary _Iptc
		{
			get
			{
				if (this.m_pIptc == null)
				{
					this.LoadIptc();
				}
				return this.m_pIptc;
			}
			set {this.m_pIptc = value;}
		}

		internal string _Xmp
		{
			get
			{
				if (this.m_pXmpString == null)
				{
					this.LoadXmp();
				}
				return this.m_pXmpString;
			}
			// Stores value.Clone() rather than value; null stays null, so the next read falls back
			// to LoadXmp.
			set {this.m_pXmpString = ((value == null) ? null : ((string)value.Clone()));}
		}

		internal AdobeResourceDictionary _AdobeResources
		{
			get
			{
				if (this.m_pAdobeResources == null)
				{
					this.LoadAdobeResources();
				}
				return this.m_pAdobeResources;
			}
			set {this.m_pAdobeResources = value;}
		}

		internal ColorProfile _ColorProfile
		{
			get
			{
				if (this.m_pColorProfile == null)
				{
					this.LoadColorProfile();
				}
				return this.m_pColorProfile;
			}
			set {this.m_pColorProfile = value;}
		}

		internal Rectangle _AlignToSampleSize(Point offset, Bitmap bitmap)
		{
			// The null check comes before any use of bitmap.Width or bitmap.Height.
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}
			// Example: offset (16, 24) with a 100x50 bitmap becomes Rectangle(16, 24, 100, 50),
			// which the rectangle overload then aligns in Patch mode.
			return this._AlignToSampleSize(new Rectangle(offset.X, offset.Y, bitmap.Width, bitmap.Height), JpegAlignToSampleSizeMode.Patch);
		}

		internal int _SampleSize
		{
			// Fixed at 8, whatever image is opened.
			get {return 8;}
		}

		#endregion //Private Members

		#region Methods

		private unsafe void LoadXmp()
		{
			// A null pointer from GetXmp means the image has no XMP, and that is cached as null.
			if (NativeMethods.GetXmp(this.m_pInternalTransform) == null)
			{
				this.m_pXmpString = null;
				return;
			}
			// GetXmp is called again and its result is read as a pointer to a char pointer; the
			// zero-terminated text it points to becomes the managed string.
			this.m_pXmpString = new string(*(char**)NativeMethods.GetXmp(this.m_pInternalTransform));
			if (this.m_pXmpString == null)
			{
				throw new OutOfMemoryException();
			}
		}

		private void InternalApplyTransform(Stream stream)
		{
			NonSeekableStreamProxy pProxy = null;
			// The argument is checked before the opened state, so a null stream fails with
			// ArgumentNullException even on a closed transform.
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			if (!this._Opened)
			{
				throw new ObjectNotOpenedException("transform");
			}
			// Clearing the file name means a path left by an earlier file-destination call does
			// not stay alongside the new stream.
			this.m_pDestFileName = null;
			// The caller's stream is wrapped in NonSeekableStreamProxy, then in StreamWrapper, and
			// the wrapper's IUnknown pointer is stored; all three are in place before m_pThread
			// starts.
			pProxy = new NonSeekableStreamProxy(stream);
			this.m_pDestStreamWrapper = new StreamWrapper(pProxy);
			this.m_objDestStreamWrapper = Marshal.GetIUnknownForObject(this.m_pDestStreamWrapper);
			this.m_pThread.Start();
		}

		private void InternalApplyTransform(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (!this._Opened)
			{
				throw new ObjectNotOpenedException("transform");
			}
			// The file path sets only the name; no stream wrapper is created, and the destination
			// wrapper fields keep their earlier values.
			this.m_pDestFileName = fileName;
			this.m_pThread.Start();
		}
		#endregion //Methods
	}
}
