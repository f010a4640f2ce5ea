/*
 * EPS writer options: a compression type limited to None, Zip or Jpeg, and a quality from 0 to
 * 100. Each constructor checks the compression first, then sets Quality through its validating
 * setter, so a bad argument fails with an exception.
 */
using System;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class EpsSettings : WriterSettings
	{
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
				// Any other enum value is rejected with ArgumentException, and the stored value
				// stays unchanged.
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
				// The range is inclusive: 0 and 100 are accepted, while -1 or 101 throw.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", ExceptionMessages.WRONG_QUALITY);
				}
				_quality = value;
			}
		}

		public EpsSettings(CompressionType compression, int quality) : base(FileFormat.Eps)
		{
			// An unsupported compression throws here before quality is examined. With (Lzw, 500)
			// the caller sees ArgumentException, not ArgumentOutOfRangeException.
			switch (compression)
			{
			default:
				throw new ArgumentException(ExceptionMessages.WRONG_COMPRESSION_TYPE);
			case CompressionType.None:
			case CompressionType.Zip:
			case CompressionType.Jpeg:
				_compression = compression;
				Quality = quality;
				break;
			}
		}

		public EpsSettings(CompressionType compression) : base(FileFormat.Eps)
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
				break;
			}
		}

		public EpsSettings() : base(FileFormat.Eps)
		{
			_compression = CompressionType.None;
			// Quality goes through its setter even for the constant 85, so the range check still
			// applies.
			Quality = 85;
		}
	}
}
