/*
 * Sets up a channel splitter for CMYK images with five receiver slots and exposes each slot as a
 * named property. The constructor sets the channel count and the expected color space, sizes
 * Receivers to that count, and only then calls CreateTransmitters. Each property reads and writes
 * the base indexer with one Channel value. The magenta, yellow and black properties use the Red,
 * Green and Blue slots.
 */
namespace Dalrivex.GraphicsMill
{
	public sealed class CmykChannelSplitter : ChannelSplitter
	{
		public CmykChannelSplitter() : base()
		{
			ChannelCount          = 5;
			ExpectedColorSpace    = ColorSpace.Cmyk;
            // Receivers takes its length from ChannelCount, so this line must follow the count;
            // with 5 it has one element for each property below.
            Receivers             = new PipelineElement[ChannelCount];
	
			CreateTransmitters();
		}

		#region Properties
		public PipelineElement CyanReceiver
		{
			get
			{
				return this[Dalrivex.GraphicsMill.Channel.Cyan];
			}
			set
			{
				this[Dalrivex.GraphicsMill.Channel.Cyan] = value;
			}
		}
		
		public PipelineElement MagentaReceiver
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
		
		public PipelineElement YellowReceiver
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
		
		public PipelineElement BlackReceiver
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
		
		public PipelineElement AlphaReceiver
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
