using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>A named channel of a colour.</summary>
    public enum ColorChannel
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        Alpha = 3,
        Cyan = 4,
        Magenta = 5,
        Yellow = 6,
        Black = 7,
        Gray = 8
    }

    public abstract partial class Color
    {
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

        /// <summary>Sets the channels from 16-bit values in memory order.</summary>
        internal abstract void ImportArray32(int[] array);

        /// <summary>Gets the pixel format a pixel of this colour has.</summary>
        internal abstract PixelFormat PixelFormat { get; }
    }

    internal static class Utils
    {
        /// <summary>Gets the memory-order index of a named channel in a colour space.</summary>
        public static int GetColorChannelIndex(ColorChannel channel, ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                case ColorSpace.Rgb:
                    switch (channel)
                    {
                        case ColorChannel.Blue: return 0;
                        case ColorChannel.Green: return 1;
                        case ColorChannel.Red: return 2;
                        case ColorChannel.Alpha: return 3;
                    }
                    break;
                case ColorSpace.Cmyk:
                    switch (channel)
                    {
                        case ColorChannel.Black: return 0;
                        case ColorChannel.Yellow: return 1;
                        case ColorChannel.Magenta: return 2;
                        case ColorChannel.Cyan: return 3;
                        case ColorChannel.Alpha: return 4;
                    }
                    break;
                case ColorSpace.Grayscale:
                    switch (channel)
                    {
                        case ColorChannel.Gray: return 0;
                        case ColorChannel.Alpha: return 1;
                    }
                    break;
            }
            throw new ArgumentException(ExceptionMessages.INVALID_CHANNEL_INDEX, "channel");
        }
    }
}
