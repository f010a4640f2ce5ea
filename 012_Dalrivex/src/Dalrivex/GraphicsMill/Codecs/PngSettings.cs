/*
 * PNG writer options: a compression level and an interlacing flag. The level is checked against
 * -2..9 on every assignment, including from constructors. Each constructor sets one of the two
 * values and defaults the other, to level 2 or non-interlaced.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PngSettings : WriterSettings
	{
		private int _compressionLevel;

		private bool _isInterlaced;

		public bool IsInterlaced
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isInterlaced;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_isInterlaced = value;
			}
		}

		public int CompressionLevel
		{
			get
			{
				return _compressionLevel;
			}
			set
			{
				// Inclusive range: -2 and 9 pass, while -3 or 10 throw
				// ArgumentOutOfRangeException.
				if (value < -2 || value > 9)
				{
					throw new ArgumentOutOfRangeException("compressionLevel", ExceptionMessages.PNG_COMPRESSION_OUT_OF_RANGE);
				}
				_compressionLevel = value;
			}
		}

		/// <summary>
		/// A call like PngSettings(5) resolves to this int overload and keeps interlacing off.
		/// </summary>
		public PngSettings(int compressionLevel) : base(FileFormat.Png)
		{
			CompressionLevel = compressionLevel;
			_isInterlaced = false;
		}

		public PngSettings([MarshalAs(UnmanagedType.U1)] bool isInterlaced) : base(FileFormat.Png)
		{
			_isInterlaced = isInterlaced;
			// Level 2 is set through the property, so the range check runs here too.
			CompressionLevel = 2;
		}

		public PngSettings() : base(FileFormat.Png)
		{
			_isInterlaced = false;
			CompressionLevel = 2;
		}
	}
}
