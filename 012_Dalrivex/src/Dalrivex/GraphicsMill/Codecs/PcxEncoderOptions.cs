/*
 * Sets media format code 5 and creates an empty PcxFrame for encoding.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed class PcxEncoderOptions : EncoderOptions
	{
		public PcxEncoderOptions()
		{
			this.m_intMediaFormat = 5L;
		}

		public sealed override Frame ToFrame()
		{
			return new PcxFrame();
		}
	}
}
