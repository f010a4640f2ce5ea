/*
 * BMP writer options: a compression type stored without checks and an InverseOrder flag. Both
 * constructors set InverseOrder to true, so a caller has to clear it explicitly.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class BmpSettings : WriterSettings
	{
		private CompressionType _compression;

		private bool _inverseOrder;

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

		public bool InverseOrder
		{
			// MarshalAs U1 marshals the bool as a single byte across the native boundary. The same
			// attribute appears on every bool accessor in these files.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _inverseOrder;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_inverseOrder = value;
			}
		}

		public BmpSettings(CompressionType compression) : base(FileFormat.Bmp)
		{
			_compression = compression;
			_inverseOrder = true;
		}

		public BmpSettings() : base(FileFormat.Bmp)
		{
			// The parameterless form differs from the other constructor only in fixing compression
			// to None.
			_compression = CompressionType.None;
			_inverseOrder = true;
		}
	}
}
