/*
 * Sets media format code 6 and creates an empty WbmpFrame for encoding.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class WbmpEncoderOptions : EncoderOptions
	{
		public WbmpEncoderOptions()
		{
			this.m_intMediaFormat = 6L;
		}

		public sealed override Frame ToFrame()
		{
			return new WbmpFrame();
		}
	}
}
