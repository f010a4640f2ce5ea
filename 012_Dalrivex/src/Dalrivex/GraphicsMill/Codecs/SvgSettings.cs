/*
 * SVG writer options: a compression type and an integer quality, neither validated. Defaults are
 * Zip compression and quality 90.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class SvgSettings : WriterSettings
	{
		private int _quality;

		private CompressionType _compression;

		public int Quality
		{
			get
			{
				return _quality;
			}
			set
			{
				// Unlike the EPS, JPEG and PDF settings, any int is stored here, so 500 or -1 is
				// kept as given.
				_quality = value;
			}
		}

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

		public SvgSettings(CompressionType compression, int quality) : base(FileFormat.Svg)
		{
			_compression = compression;
			_quality = quality;
		}

		public SvgSettings(CompressionType compression) : base(FileFormat.Svg)
		{
			_compression = compression;
			// When only compression is given, quality defaults to 90.
			_quality = 90;
		}

		public SvgSettings() : base(FileFormat.Svg)
		{
			_compression = CompressionType.Zip;
			_quality = 90;
		}
	}
}
