/*
 * Sets up a channel splitter for RGB images with four receiver slots, one for each color channel
 * plus alpha. The constructor sets the count and the color space, sizes Receivers to match, then
 * calls CreateTransmitters last. Each property reads and writes the base indexer with the Channel
 * value of the same name.
 */
namespace Dalrivex.GraphicsMill
{
    public sealed class RgbChannelSplitter : ChannelSplitter
    {
		public RgbChannelSplitter() : base()
		{
			ChannelCount          = 4;
			ExpectedColorSpace    = ColorSpace.Rgb;
            Receivers             = new PipelineElement[ChannelCount];

			CreateTransmitters();
		}

		#region Properties
		public PipelineElement RedReceiver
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
		
		public PipelineElement GreenReceiver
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
		
		public PipelineElement BlueReceiver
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
