/*
 * Adds PNG-writer members for cloning, for creating empty PngFrame objects and for a hook that
 * runs before each frame is added.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed partial class PngWriter : FormatWriter
	{
        /// <include file='Codecs/PngWriter.xml' path='Class/Member[@name="Clone"]/*' />
        public override sealed object Clone()
        {
            return new PngWriter();
        }

		/// <include file='Codecs/PngWriter.xml' path='Class/Member[@name="GetEmptyFrame"]/*' />
		public override sealed IFrame GetEmptyFrame()
		{
			return new PngFrame();
		}

		protected internal override sealed void OnBeforeAddFrame(IFrame frame)
		{
			// A frame of any other type becomes null here and is passed on as null.
			PngFrame _frame = frame as PngFrame;
			// Runs before the base hook, so FrameSaveInterlaced sees the frame first.
			FrameSaveInterlaced(_frame);
			base.OnBeforeAddFrame(frame);
		}
	}
}
