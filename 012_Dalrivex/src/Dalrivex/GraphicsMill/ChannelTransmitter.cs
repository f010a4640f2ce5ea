/*
 * Declares a sealed pipeline element whose constructor passes its base a fixed name and three
 * fixed flags.
 */
namespace Dalrivex.GraphicsMill
{
	public sealed class ChannelTransmitter : PipelineElement
	{
		public ChannelTransmitter() : base("ChannelTransmitter", true, true, false)
		{
		}
	}
}
