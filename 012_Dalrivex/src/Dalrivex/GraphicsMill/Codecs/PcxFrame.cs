/*
 * Pcx frame built from a reader and index, from a bitmap, or empty, which uses PcxEncoderOptions
 * as its empty options type.
 */
using System;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PcxFrame : Frame
	{
		#region Constructor

		internal PcxFrame(FormatReader reader, int index) : base(reader, index) {}

		public PcxFrame(Bitmap bitmap) : base(bitmap) {}

		public PcxFrame() {}

		#endregion //Constructor

		#region Implementation

		protected internal sealed override IEncoderOptions CreateEmptyEncoderOptions()
		{
			return new PcxEncoderOptions();
		}

		/// <summary>
		/// Null is rejected first; any other options type makes the cast throw
		/// InvalidCastException, so only PcxEncoderOptions reach the base import.
		/// </summary>
		protected internal sealed override void OnImportEncoderOptions(IEncoderOptions options)
		{
			PcxEncoderOptions pEncoderOptions = null;
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			pEncoderOptions = (PcxEncoderOptions)options;
			base.OnImportEncoderOptions(pEncoderOptions);
		}

		#endregion //Implementation
	}
}
