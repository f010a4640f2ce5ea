/*
 * Sets up a channel splitter for Lab images with four receiver slots. The constructor sets the
 * count and the color space, sizes Receivers to match, then calls CreateTransmitters. Lightness,
 * chroma A and chroma B are stored in the Blue, Green and Red slots of the base indexer, and alpha
 * is stored in the Alpha slot.
 */
namespace Dalrivex.GraphicsMill
{
	public sealed class LabChannelSplitter : ChannelSplitter
	{
		public LabChannelSplitter() : base()
		{
            ChannelCount          = 4;
			ExpectedColorSpace    = ColorSpace.Lab;
			Receivers             = new PipelineElement[ChannelCount];

			CreateTransmitters();
		}

		#region Properties
		public PipelineElement LightnessReceiver
		{
			get
			{
				return this[Dalrivex.GraphicsMill.Channel.Blue];
			}
			set
			{
				this[Dalrivex.GraphicsMill.Channel.Blue] = value;
			}
		}
		
		public PipelineElement ChromaAReceiver
		{
			get
			{
				return this[Dalrivex.GraphicsMill.Channel.Green];
			}
			set
			{
				this[Dalrivex.GraphicsMill.Channel.Green] = value;
			}
		}
		
		public PipelineElement ChromaBReceiver
		{
			get
			{
				return this[Dalrivex.GraphicsMill.Channel.Red];
			}
			set
			{
				this[Dalrivex.GraphicsMill.Channel.Red] = value;
			}
		}

		public PipelineElement Alpha
		{
			get
			{
				return this[Dalrivex.GraphicsMill.Channel.Alpha];
			}
			set
			{
				this[Dalrivex.GraphicsMill.Channel.Alpha] = value;
			}
		}
		#endregion
	}
}
