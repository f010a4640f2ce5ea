/*
 * Wbmp frame built from a reader and index, from a bitmap, or empty, which uses WbmpEncoderOptions
 * as its empty options type.
 */
using System;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class WbmpFrame : Frame
	{
		#region Constructor

		internal WbmpFrame(FormatReader reader, int index) : base(reader, index) {}

		public WbmpFrame(Bitmap bitmap) : base(bitmap) {}

		public WbmpFrame() {}

		#endregion //Constructor

		#region Implementation

		protected internal sealed override IEncoderOptions CreateEmptyEncoderOptions()
		{
			return new WbmpEncoderOptions();
		}

		/// <summary>
		/// Null is rejected first; any other options type makes the cast throw
		/// InvalidCastException, so only WbmpEncoderOptions reach the base import.
		/// </summary>
		protected internal sealed override void OnImportEncoderOptions(IEncoderOptions options)
		{
			WbmpEncoderOptions pEncoderOptions = null;
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			pEncoderOptions = (WbmpEncoderOptions)options;
			base.OnImportEncoderOptions(pEncoderOptions);
		}

		#endregion //Implementation
	}
}
