/*
 * JPEG writer options: quality from 0 to 100, progressive and subsampling flags, and optional
 * EXIF, IPTC, Adobe resource and XMP metadata. Constructors route quality through the validating
 * setter. Omitted arguments default to quality 85, non-progressive, with subsampling on.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class JpegSettings : WriterSettings
	{
		private bool _isProgressive;

		private bool _useSubsampling;

		/// <summary>
		/// Each metadata field starts as null. The setters store the given reference as is, so
		/// later changes to that object show through these settings.
		/// </summary>
		private ExifDictionary _exif;

		private IptcDictionary _iptc;

		private AdobeResourceDictionary _adobeResources;

		private string _xmp;

		private int _quality;

		public bool IsProgressive
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isProgressive;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_isProgressive = value;
			}
		}

		public bool UseSubsampling
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _useSubsampling;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_useSubsampling = value;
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
				// Inclusive bounds: 100 passes and 101 throws ArgumentOutOfRangeException.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", ExceptionMessages.WRONG_QUALITY);
				}
				_quality = value;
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

		public JpegSettings(int quality, [MarshalAs(UnmanagedType.U1)] bool useSubsampling, [MarshalAs(UnmanagedType.U1)] bool isProgressive) : base(FileFormat.Jpeg)
		{
			// Quality is assigned first through the property, so JpegSettings(150, true, true)
			// throws before either flag is set.
			Quality = quality;
			_isProgressive = isProgressive;
			_useSubsampling = useSubsampling;
		}

		public JpegSettings(int quality) : base(FileFormat.Jpeg)
		{
			Quality = quality;
			_isProgressive = false;
			// Subsampling is on unless the three-argument constructor turns it off.
			_useSubsampling = true;
		}

		public JpegSettings() : base(FileFormat.Jpeg)
		{
			_isProgressive = false;
			_useSubsampling = true;
			Quality = 85;
		}
	}
}
