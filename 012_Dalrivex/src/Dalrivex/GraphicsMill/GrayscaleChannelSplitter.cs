/*
 * Sets up a channel splitter for grayscale images with two receiver slots, lightness and alpha.
 * The constructor sets the count and the color space and sizes Receivers to match. It checks that
 * the array is no larger than the count, then calls CreateTransmitters.
 */
using System;

namespace Dalrivex.GraphicsMill
{
    public sealed class GrayscaleChannelSplitter : ChannelSplitter
    {
        public GrayscaleChannelSplitter() : base()
        {
            ChannelCount        = 2;
            ExpectedColorSpace	= ColorSpace.Grayscale;
			Receivers			= new PipelineElement[ChannelCount];

            // This check reads Receivers and ChannelCount after this constructor has assigned them.
            if (Receivers.Length > ChannelCount)
            {
                throw new ArgumentException(ExceptionMessages.CHANNEL_RECEIVERS_TOO_LARGE);
            }

			CreateTransmitters();
		}

		#region Properties
		/// <summary>
		/// Lightness is stored in the Blue channel slot of the base indexer.
		/// </summary>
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
