/*
 * PDF writer options: a compression type limited to None, Zip or Jpeg, a quality from 0 to 100,
 * and a printing-enabled flag. Each constructor with a compression argument validates it before
 * setting Quality through its checked setter. Omitted arguments fall back to quality 85 and
 * printing disabled. The parameterless constructor alone picks Zip rather than None, skipping the
 * compression switch because Zip is always allowed.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PdfSettings : WriterSettings
	{
		private bool _isPrintingEnabled;

		private CompressionType _compression;

		private int _quality;

		public CompressionType Compression
		{
			get
			{
				return _compression;
			}
			set
			{
				// Only the three listed enum values are stored. Anything else raises
				// ArgumentException and leaves the previous value in place.
				switch (value)
				{
				default:
					throw new ArgumentException(ExceptionMessages.WRONG_COMPRESSION_TYPE);
				case CompressionType.None:
				case CompressionType.Zip:
				case CompressionType.Jpeg:
					_compression = value;
					break;
				}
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
				// The inclusive range 0–100 matches the EPS and JPEG settings.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", ExceptionMessages.WRONG_QUALITY);
				}
				_quality = value;
			}
		}

		public bool IsPrintingEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isPrintingEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_isPrintingEnabled = value;
			}
		}

		public PdfSettings(CompressionType compression, int quality, [MarshalAs(UnmanagedType.U1)] bool isPrintingEnabled) : base(FileFormat.Pdf)
		{
			// Compression is checked first, so an invalid type throws ArgumentException even if
			// quality is also out of range.
			switch (compression)
			{
			default:
				throw new ArgumentException(ExceptionMessages.WRONG_COMPRESSION_TYPE);
			case CompressionType.None:
			case CompressionType.Zip:
			case CompressionType.Jpeg:
				_compression = compression;
				Quality = quality;
				_isPrintingEnabled = isPrintingEnabled;
				break;
			}
		}

		public PdfSettings(CompressionType compression, int quality) : base(FileFormat.Pdf)
		{
			switch (compression)
			{
			default:
				throw new ArgumentException(ExceptionMessages.WRONG_COMPRESSION_TYPE);
			case CompressionType.None:
			case CompressionType.Zip:
			case CompressionType.Jpeg:
				_compression = compression;
				Quality = quality;
				// Printing stays off unless the three-argument constructor enables it.
				_isPrintingEnabled = false;
				break;
			}
		}

		public PdfSettings(CompressionType compression) : base(FileFormat.Pdf)
		{
			switch (compression)
			{
			default:
				throw new ArgumentException(ExceptionMessages.WRONG_COMPRESSION_TYPE);
			case CompressionType.None:
			case CompressionType.Zip:
			case CompressionType.Jpeg:
				_compression = compression;
				Quality = 85;
				_isPrintingEnabled = false;
				break;
			}
		}

		public PdfSettings() : base(FileFormat.Pdf)
		{
			// With no arguments the default is Zip, not None as in the BMP, EPS, TGA and TIFF
			// settings.
			_compression = CompressionType.Zip;
			Quality = 85;
			_isPrintingEnabled = false;
		}
	}
}
