namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    public abstract partial class Color : ICloneable
    {
        [DllImport("kernel32.dll")]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ReleaseMutex(IntPtr mutex);

        public static implicit operator long(Color obj)
        {
            // Throws instead of returning zero, so a null color never converts silently.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return obj.ToInt64();
        }

        public static implicit operator int(Color obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return obj.ToInt32();
        }

        public static implicit operator Color(System.Drawing.Color obj)
        {
            return FromGdiplusColor(obj);
        }

        public static implicit operator System.Drawing.Color(Color obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return obj.ToGdiplusColor();
        }

        public static RgbColor FromArgb32(int alpha, int red, int green, int blue)
        {
            RgbColor color = new RgbColor(alpha, red, green, blue);
            return color;
        }

        public static RgbColor FromArgb32(int argb)
        {
            // Unpacks four 8-bit channels, with alpha in the top byte. The byte cast drops the
            // sign bits that the shift brings in for a negative argb. 0x80FF4020 gives alpha 0x80,
            // red 0xFF, green 0x40 and blue 0x20, and FromArgb then widens each one.
            RgbColor color = FromArgb((byte) ((argb & -16777216) >> 0x18), (byte) ((argb & 0xff0000) >> 0x10), (byte) ((argb & 0xff00) >> 8), (byte) (argb & 0xff));
            return color;
        }

        public static RgbColor FromArgb64(long argb)
        {
            // Unpacks four 16-bit channels, with alpha in the top 16 bits. The top mask is
            // negative, so the value is cast to ulong before shifting to avoid sign extension.
            // 0xFFFF800040002000 gives alpha 0xFFFF, red 0x8000, green 0x4000 and blue 0x2000.
            RgbColor color = FromArgb32((int) ((ulong) (argb & -281474976710656L) >> 0x30), (int) ((argb & 281470681743360L) >> 0x20), (int) ((argb & 4294901760L) >> 0x10), (int) (argb & 0xffffL));
            return color;
        }

        public static RgbColor FromArgb(byte alpha, byte red, byte green, byte blue)
        {
            // Each byte moves to the high byte of the 16-bit range, so 0xFF becomes 0xFF00, not
            // 0xFFFF.
            RgbColor color = new RgbColor(alpha << 8, red << 8, green << 8, blue << 8);
            return color;
        }

        public static RgbColor FromRgb(byte red, byte green, byte blue)
        {
            // Opaque alpha here is 0xFF00, matching the byte path, while the 16-bit factories use
            // 0xFFFF.
            RgbColor color = new RgbColor(0xff00, red << 8, green << 8, blue << 8);
            return color;
        }

        public static RgbColor FromRgb32(int red, int green, int blue)
        {
            RgbColor color = new RgbColor(0xffff, red, green, blue);
            return color;
        }

        public static RgbColor FromGdiplusColor(System.Drawing.Color color)
        {
            RgbColor color2 = FromArgb(color.A, color.R, color.G, color.B);
            return color2;
        }

        public static CmykColor FromCmyk32(int cyan, int magenta, int yellow, int black)
        {
            CmykColor color = new CmykColor(0xffff, cyan, magenta, yellow, black);
            return color;
        }

        public static CmykColor FromCmyk32(int cmyk)
        {
            // Uses the same byte layout as FromArgb32, with cyan in the top byte.
            CmykColor color = FromCmyk((byte) ((cmyk & -16777216) >> 0x18), (byte) ((cmyk & 0xff0000) >> 0x10), (byte) ((cmyk & 0xff00) >> 8), (byte) (cmyk & 0xff));
            return color;
        }

        public static CmykColor FromCmyk64(long cmyk)
        {
            // Uses the same 16-bit layout as FromArgb64, with cyan in the top 16 bits.
            CmykColor color = FromCmyk32((int) ((ulong) (cmyk & -281474976710656L) >> 0x30), (int) ((cmyk & 281470681743360L) >> 0x20), (int) ((cmyk & 4294901760L) >> 0x10), (int) (cmyk & 0xffffL));
            return color;
        }

        public static CmykColor FromAcmyk(byte alpha, byte cyan, byte magenta, byte yellow, byte black)
        {
            CmykColor color = new CmykColor(alpha << 8, cyan << 8, magenta << 8, yellow << 8, black << 8);
            return color;
        }

        public static CmykColor FromAcmyk32(int alpha, int cyan, int magenta, int yellow, int black)
        {
            CmykColor color = new CmykColor(alpha, cyan, magenta, yellow, black);
            return color;
        }

        public static CmykColor FromCmyk(byte cyan, byte magenta, byte yellow, byte black)
        {
            CmykColor color = new CmykColor(0xff00, cyan << 8, magenta << 8, yellow << 8, black << 8);
            return color;
        }

        public static GrayScaleColor FromAGrayScale32(int alpha, int gray)
        {
            GrayScaleColor color = new GrayScaleColor(alpha, gray);
            return color;
        }

        public static GrayScaleColor FromAGrayScale32(int alphaGrayScale)
        {
            // Alpha comes from bits 8-15 and gray from bits 0-7, and higher bits are ignored.
            GrayScaleColor color = FromAGrayScale((byte) ((alphaGrayScale & 0xff00) >> 8), (byte) (alphaGrayScale & 0xff));
            return color;
        }

        public static GrayScaleColor FromAGrayScale64(long alphaGrayScale)
        {
            // Alpha comes from bits 16-31 and gray from bits 0-15, and the upper 32 bits are
            // ignored.
            GrayScaleColor color = FromAGrayScale32((int) ((alphaGrayScale & 4294901760L) >> 0x10), (int) (alphaGrayScale & 0xffffL));
            return color;
        }

        public static GrayScaleColor FromAGrayScale(byte alpha, byte gray)
        {
            GrayScaleColor color = new GrayScaleColor(alpha << 8, gray << 8);
            return color;
        }

        public static GrayScaleColor FromGrayScale(byte gray)
        {
            GrayScaleColor color = new GrayScaleColor(0xff00, gray << 8);
            return color;
        }

        public static GrayScaleColor FromGrayScale32(int gray)
        {
            GrayScaleColor color = new GrayScaleColor(0xffff, gray);
            return color;
        }

        internal static unsafe void InternalLock()
        {
            // Blocks with no timeout and ignores the wait result. Each call must be paired with
            // InternalUnlock on the same thread, because only the owning thread can release a
            // mutex.
            WaitForSingleObject((IntPtr) s_hSynchronizer, uint.MaxValue);
        }

        internal static unsafe void InternalUnlock()
        {
            ReleaseMutex((IntPtr) s_hSynchronizer);
        }

        protected Color()
        {
        }

        public virtual byte GetChannel(ColorChannel colorChannel)
        {
            // Validated before mapping, so the index lookup only sees defined channel values.
            Validator.ValidateEnum("colorChannel", typeof(ColorChannel), colorChannel);
            byte channel = GetChannel(Utils.GetColorChannelIndex(colorChannel, ColorSpace));
            return channel;
        }

        public virtual int GetChannel32(ColorChannel colorChannel)
        {
            Validator.ValidateEnum("colorChannel", typeof(ColorChannel), colorChannel);
            int channel32 = GetChannel32(Utils.GetColorChannelIndex(colorChannel, ColorSpace));
            return channel32;
        }

        public byte[] ToArray()
        {
            // Holds one 8-bit entry per channel, in index order.
            byte[] buffer = new byte[ChannelCount];
            for (int num = 0; num < ChannelCount; num++)
            {
                buffer[num] = GetChannel(num);
            }
            return buffer;
        }

        public int[] ToArray32()
        {
            int[] numArray = new int[ChannelCount];
            for (int num = 0; num < ChannelCount; num++)
            {
                numArray[num] = GetChannel32(num);
            }
            return numArray;
        }
    }
}
