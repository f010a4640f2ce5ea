using System;
using System.Threading;

namespace Dalrivex.GraphicsMill
{
    public partial class RgbColor
    {
        /// <summary>Channel values, 16 bits each.</summary>
        internal ushort m_uintR, m_uintG, m_uintB, m_uintA;
    }

    public partial class CmykColor
    {
        /// <summary>Channel values, 16 bits each.</summary>
        internal ushort m_uintC, m_uintM, m_uintY, m_uintK, m_uintA;

        /// <summary>Gets cyan, magenta, yellow, black and alpha: the colour's own channels run black, yellow, magenta, cyan.</summary>
        internal override ushort[] GetPixelChannels()
        {
            return new ushort[] { m_uintC, m_uintM, m_uintY, m_uintK, m_uintA };
        }
    }

    public partial class GrayScaleColor
    {
        /// <summary>Channel values, 16 bits each.</summary>
        internal ushort m_uintGray, m_uintA;
    }

    public abstract partial class Color
    {
        /// <summary>The mutex that InternalLock and InternalUnlock hold.</summary>
        private static readonly IntPtr s_hSynchronizer = new Mutex().SafeWaitHandle.DangerousGetHandle();

        /// <summary>Converts the colour to another colour space through its 16-bit RGB value.</summary>
        public Color ConvertColorSpace(ColorSpace colorSpace)
        {
            if (colorSpace == ColorSpace)
            {
                return (Color)Clone();
            }

            ushort[] channels = GetPixelChannels();
            int r, g, b, a;
            PixelAccess.ToRgba(PixelFormat, null, channels, out r, out g, out b, out a);

            switch (colorSpace)
            {
                case ColorSpace.Rgb:
                    return new RgbColor(a, r, g, b);
                case ColorSpace.Cmyk:
                    PixelAccess.FromRgba(PixelFormat.Format80bppAcmyk, null, r, g, b, a, channels);
                    return new CmykColor((byte)(channels[0] >> 8), (byte)(channels[1] >> 8), (byte)(channels[2] >> 8), (byte)(channels[3] >> 8), (byte)(a >> 8));
                case ColorSpace.Grayscale:
                    PixelAccess.FromRgba(PixelFormat.Format32bppAgrayscale, null, r, g, b, a, channels);
                    return FromAGrayScale((byte)(a >> 8), (byte)(channels[0] >> 8));
                default:
                    throw new ArgumentException(ExceptionMessages.UNDEFINED_COLOR_SPACE, "colorSpace");
            }
        }

        /// <summary>Gets the channels, 16 bits each, in the memory order of a pixel of the colour's pixel format (five entries).</summary>
        internal virtual ushort[] GetPixelChannels()
        {
            ushort[] channels = new ushort[5];
            for (int i = 0; i < ChannelCount && i < channels.Length; i++)
            {
                channels[i] = (ushort)GetChannel32(i);
            }
            return channels;
        }
    }
}
