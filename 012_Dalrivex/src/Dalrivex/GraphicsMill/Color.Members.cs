using System;

namespace Dalrivex.GraphicsMill
{
    public abstract partial class Color : IDisposable
    {
        /// <summary>Releases the colour; a colour of the managed library holds no resources.</summary>
        public void Dispose()
        {
        }

        /// <summary>Gets the colour as a System.Drawing colour.</summary>
        public abstract System.Drawing.Color ToGdiplusColor();

        /// <summary>Gets the colour packed into 32 bits, 8 bits a channel.</summary>
        public abstract int ToInt32();

        /// <summary>Gets the colour packed into 64 bits, 16 bits a channel.</summary>
        public abstract long ToInt64();

        public abstract ColorSpace ColorSpace { get; }

        /// <summary>Gets the alpha, 8 bits.</summary>
        public abstract byte A { get; }

        /// <summary>Gets the alpha, 16 bits.</summary>
        public abstract int A32 { get; }

        public abstract int ChannelCount { get; }

        /// <summary>Gets a channel by its index in memory order, 8 bits.</summary>
        public abstract byte GetChannel(int index);

        /// <summary>Gets a channel by its index in memory order, 16 bits.</summary>
        public abstract int GetChannel32(int index);

        public abstract object Clone();

        /// <summary>Gets or sets the colour profile the channel values refer to.</summary>
        public ColorProfile Profile { get; set; }

        /// <summary>Converts the colour to the colour space of the pixel format.</summary>
        public Color Convert(PixelFormat pixelFormat)
        {
            Color result = ConvertColorSpace(pixelFormat.IsIndexed ? ColorSpace.Rgb : pixelFormat.ColorSpace);
            result.Profile = Profile;
            return result;
        }

        /// <summary>Gets whether the colour is fully transparent.</summary>
        public bool IsTransparent
        {
            get { return GetChannel32(Utils.GetColorChannelIndex(ColorChannel.Alpha, ColorSpace)) == 0; }
        }

        /// <summary>Gets a copy of the colour with its alpha multiplied by the factor.</summary>
        public Color ScaleAlpha(float factor)
        {
            Color result = (Color)Clone();
            int[] channels = result.ToArray32();
            int alpha = Utils.GetColorChannelIndex(ColorChannel.Alpha, ColorSpace);
            if (alpha < channels.Length)
            {
                channels[alpha] = (int)Math.Max(0, Math.Min(65535, Math.Round(channels[alpha] * factor)));
                result.ImportArray32(channels);
            }
            result.Profile = Profile;
            return result;
        }

        /// <summary>Gets a copy of the colour.</summary>
        public Color GetCopy()
        {
            return (Color)Clone();
        }


        /// <summary>
        /// Sets the channels from the colour converted to this colour's space; the profile is
        /// kept only when the colour is already in that space.
        /// </summary>
        private protected void CopyChannelsFrom(Color color)
        {
            if (color == null)
                throw new ArgumentNullException("color");

            Color converted = color.ConvertColorSpace(ColorSpace);
            int[] channels = new int[converted.ChannelCount];
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = converted.GetChannel32(i);
            }

            ImportArray32(channels);
            Profile = color.ColorSpace == ColorSpace ? color.Profile : null;
        }

        /// <summary>Sets the channels from 16-bit values in memory order.</summary>
        internal abstract void ImportArray32(int[] array);

        /// <summary>Gets the pixel format a pixel of this colour has.</summary>
        public abstract PixelFormat PixelFormat { get; }
    }

    internal static class Utils
    {
        /// <summary>
        /// Gets the memory-order index of a channel in a colour space: the colour channels are
        /// numbered by their value, and alpha follows the colour channels.
        /// </summary>
        public static int GetColorChannelIndex(ColorChannel channel, ColorSpace colorSpace)
        {
            if (channel != ColorChannel.Alpha)
            {
                return (int)channel;
            }
            switch (colorSpace)
            {
                case ColorSpace.Cmyk: return 4;
                case ColorSpace.Grayscale:
                case ColorSpace.Spot: return 1;
                default: return 3;
            }
        }
    }
}
