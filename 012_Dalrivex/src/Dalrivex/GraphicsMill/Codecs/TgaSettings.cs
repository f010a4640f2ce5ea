/*
 * TGA writer options: a compression type and a reduced-precision flag, both stored without
 * validation. Omitted arguments default to no compression and full precision. The constructors
 * differ only in how many of these two values they take.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class TgaSettings : WriterSettings
	{
		private CompressionType _compression;

		private bool _reducedPrecision;

		public CompressionType Compression
		{
			get
			{
				return _compression;
			}
			set
			{
				// Any CompressionType value is accepted here, unlike the EPS and PDF setters.
				_compression = value;
			}
		}

		public bool ReducedPrecision
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _reducedPrecision;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_reducedPrecision = value;
			}
		}

		public TgaSettings(CompressionType compression, [MarshalAs(UnmanagedType.U1)] bool reducedPrecision) : base(FileFormat.Tga)
		{
			_compression = compression;
			_reducedPrecision = reducedPrecision;
		}

		public TgaSettings(CompressionType compression) : base(FileFormat.Tga)
		{
			_compression = compression;
			// Reduced precision is off unless the two-argument constructor requests it.
			_reducedPrecision = false;
		}

		public TgaSettings() : base(FileFormat.Tga)
		{
			_compression = CompressionType.None;
			_reducedPrecision = false;
		}
	}
}
