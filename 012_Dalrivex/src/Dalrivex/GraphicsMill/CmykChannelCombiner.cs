using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Builds a CMYK image from the images of its channel sources: each source gives the levels of
    /// one channel (its lightness). Without an alpha source the image has no alpha channel; a
    /// missing colour channel is 0.
    /// </summary>
    public sealed class CmykChannelCombiner : PipelineElement
    {
        public CmykChannelCombiner()
            : base("CmykChannelCombiner", true, false, true)
        {
        }

        public PipelineElement C { get; set; }

        public PipelineElement M { get; set; }

        public PipelineElement Y { get; set; }

        public PipelineElement K { get; set; }

        public PipelineElement A { get; set; }

        /// <summary>Gets or sets whether disposing the combiner disposes its channel sources.</summary>
        public bool AutoDisposeSources { get; set; }

        internal override Bitmap Produce()
        {
            PipelineElement[] sources = { C, M, Y, K, A };
            Bitmap[] channels = new Bitmap[sources.Length];
            try
            {
                Bitmap first = null;
                for (int i = 0; i < sources.Length; i++)
                {
                    if (sources[i] == null)
                        continue;
                    channels[i] = sources[i].ProduceOutput();
                    if (first == null)
                        first = channels[i];
                    else if (channels[i].Width != first.Width || channels[i].Height != first.Height)
                        throw new InvalidOperationException("The channel images differ in size.");
                }
                if (first == null)
                    throw new InvalidOperationException(ExceptionMessages.CANNOT_CREATE_PIPELINE);

                Bitmap result = new Bitmap(first.Width, first.Height, A != null ? PixelFormat.Format40bppAcmyk : PixelFormat.Format32bppCmyk);
                result.DpiX = first.DpiX;
                result.DpiY = first.DpiY;
                PixelAccess to = new PixelAccess(result);
                PixelAccess[] from = new PixelAccess[channels.Length];
                for (int i = 0; i < channels.Length; i++)
                    if (channels[i] != null)
                        from[i] = new PixelAccess(channels[i]);
                ushort[] buffer = new ushort[5], output = new ushort[to.Channels];
                for (int y = 0; y < result.Height; y++)
                {
                    for (int x = 0; x < result.Width; x++)
                    {
                        for (int c = 0; c < output.Length; c++)
                        {
                            if (from[c] == null)
                            {
                                output[c] = 0;
                                continue;
                            }
                            int r, g, b, a;
                            from[c].GetRgba(x, y, buffer, out r, out g, out b, out a);
                            output[c] = (ushort)((r * 299 + g * 587 + b * 114) / 1000);
                        }
                        to.Set(x, y, output);
                    }
                }
                return result;
            }
            finally
            {
                foreach (Bitmap channel in channels)
                    if (channel != null)
                        channel.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && AutoDisposeSources)
            {
                foreach (PipelineElement source in new[] { C, M, Y, K, A })
                    if (source != null)
                        source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
