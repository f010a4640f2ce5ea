/*
 * Pipeline element that adds nothing to its base except its name and flags.
 */
namespace Dalrivex.GraphicsMill.Transforms
{
	public sealed class ImageTransmitter : PipelineElement
	{
		public ImageTransmitter() : base("ImageTransmitter", true, true, false)
		{
		}
	}
}
