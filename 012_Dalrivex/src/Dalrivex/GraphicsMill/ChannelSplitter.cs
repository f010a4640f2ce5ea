using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Splits the image it receives into one grayscale image per channel and hands each to the
    /// receiver set for that channel; alpha is the last channel.
    /// </summary>
    public abstract class ChannelSplitter : PipelineElement
    {
        private PipelineElement[] _receivers = new PipelineElement[0];

        protected ChannelSplitter()
            : base("ChannelSplitter", false, true, false)
        {
        }

        /// <summary>Gets or sets the number of channels, alpha included.</summary>
        private protected int ChannelCount { get; set; }

        /// <summary>Gets or sets the colour space the images must have.</summary>
        private protected ColorSpace ExpectedColorSpace { get; set; }

        /// <summary>Gets or sets the receivers by channel index.</summary>
        private protected PipelineElement[] Receivers
        {
            get { return _receivers; }
            set { _receivers = value ?? new PipelineElement[0]; }
        }

        /// <summary>Prepares the elements that pass each channel on; the managed splitter passes channel bitmaps itself.</summary>
        private protected void CreateTransmitters()
        {
        }

        private int IndexOf(Channel channel)
        {
            int index = channel == Channel.Alpha ? ChannelCount - 1 : (int)channel;
            if (index < 0 || index >= ChannelCount)
                throw new ArgumentOutOfRangeException("channel", ExceptionMessages.CHANNEL_INDEX_OUT_OF_RANGE);
            return index;
        }

        /// <summary>Gets or sets the receiver of a channel.</summary>
        public PipelineElement this[Channel channel]
        {
            get { return _receivers[IndexOf(channel)]; }
            set { _receivers[IndexOf(channel)] = value; }
        }

        internal override void Consume(Bitmap image)
        {
            if (image.PixelFormat.ColorSpace != ExpectedColorSpace)
                throw new ArgumentException(ExceptionMessages.INVALID_CHANNEL_BITMAP_PIXEL_FORMAT);
            for (int i = 0; i < _receivers.Length; i++)
            {
                if (_receivers[i] == null || i >= image.PixelFormat.Channels)
                    continue;
                using (Bitmap channel = image.Channels[i])
                {
                    _receivers[i].Consume(channel);
                }
            }
        }
    }
}
