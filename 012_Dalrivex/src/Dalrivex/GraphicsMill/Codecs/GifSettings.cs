/*
 * GIF writer options holding one optimisation flag. The parameterless constructor leaves the flag
 * at its default of false.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class GifSettings : WriterSettings
	{
		private bool _isOptimized;

		public bool IsOptimized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isOptimized;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_isOptimized = value;
			}
		}

		public GifSettings([MarshalAs(UnmanagedType.U1)] bool optimized) : base(FileFormat.Gif)
		{
			_isOptimized = optimized;
		}

		public GifSettings() : base(FileFormat.Gif)
		{
		}
	}
}
