/*
 * TIFF writer options: compression, premultiplied-alpha flag, quality, and optional EXIF, IPTC,
 * Adobe resource and XMP metadata. Compression is stored unchecked. Quality is range-checked only
 * in its setter. Neither constructor touches quality, so it keeps its field initializer of 100.
 * Metadata references start null and are stored as given.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class TiffSettings : WriterSettings
	{
		private CompressionType _compression;

		private bool _isAlphaPremultiplied;

		private ExifDictionary _exif;

		private IptcDictionary _iptc;

		private AdobeResourceDictionary _adobeResources;

		private string _xmp;

		/// <summary>
		/// The initializer runs before either constructor body, so a new instance reports quality
		/// 100 until the setter changes it.
		/// </summary>
		private int _quality = 100;

		public CompressionType Compression
		{
			get
			{
				return _compression;
			}
			set
			{
				_compression = value;
			}
		}

		public int Quality
		{
			get
			{
				return _quality;
			}
			set
			{
				// Inclusive bounds: 0 and 100 are accepted.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("quality");
				}
				_quality = value;
			}
		}

		public bool IsAlphaPremultiplied
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isAlphaPremultiplied;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_isAlphaPremultiplied = value;
			}
		}

		public ExifDictionary Exif
		{
			get
			{
				return _exif;
			}
			set
			{
				// The dictionary reference is kept, not copied.
				_exif = value;
			}
		}

		public IptcDictionary Iptc
		{
			get
			{
				return _iptc;
			}
			set
			{
				_iptc = value;
			}
		}

		public AdobeResourceDictionary AdobeResources
		{
			get
			{
				return _adobeResources;
			}
			set
			{
				_adobeResources = value;
			}
		}

		public string Xmp
		{
			get
			{
				return _xmp;
			}
			set
			{
				_xmp = value;
			}
		}

		public TiffSettings(CompressionType compression) : base(FileFormat.Tiff)
		{
			_compression = compression;
			// Both constructors leave alpha non-premultiplied.
			_isAlphaPremultiplied = false;
		}

		public TiffSettings() : base(FileFormat.Tiff)
		{
			_compression = CompressionType.None;
			_isAlphaPremultiplied = false;
		}
	}
}
