/*
 * Builds and unpacks the color classes, which store each channel as a 16-bit value. Factories for
 * RGB, CMYK and grayscale take either 8-bit bytes, which are shifted left by 8 to fill the high
 * byte, or 16-bit ints, which are passed through unchanged; packed forms are split into fields
 * first. Implicit operators route to the instance conversions ToInt32, ToInt64 and ToGdiplusColor.
 * Channel getters map a named channel to an index for the current ColorSpace and read by index,
 * and the array methods read every index in order. A shared mutex handle is waited on and released
 * through kernel32.
 */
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

        /// <summary>
        /// The conversions to long, int and System.Drawing.Color reject null, because an implicit
        /// operator cannot return a meaningful number for a missing color.
        /// </summary>
        public static implicit operator long(Color obj)
        {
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

        /// <summary>
        /// No null check is needed because System.Drawing.Color is a value type.
        /// </summary>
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
            return new RgbColor(alpha, red, green, blue);
        }

        /// <summary>
        /// Each byte of the packed value becomes one 8-bit channel, from the highest byte down:
        /// alpha, red, green, blue. FromArgb then widens each channel, so 0x80FF0000 yields alpha
        /// 0x8000 and red 0xFF00. The byte casts keep only the low 8 bits, so the sign extension
        /// from shifting a negative int does not matter.
        /// </summary>
        public static RgbColor FromArgb32(int argb)
        {
            return FromArgb((byte) ((argb & -16777216) >> 0x18), (byte) ((argb & 0xff0000) >> 0x10), (byte) ((argb & 0xff00) >> 8), (byte) (argb & 0xff));
        }

        /// <summary>
        /// Splits the value into four 16-bit fields, from the highest down: alpha, red, green,
        /// blue. The top field is shifted as ulong, so a set sign bit gives a value from 0 to
        /// 0xFFFF rather than a negative one.
        /// </summary>
        public static RgbColor FromArgb64(long argb)
        {
            return FromArgb32((int) ((ulong) (argb & -281474976710656L) >> 0x30), (int) ((argb & 281470681743360L) >> 0x20), (int) ((argb & 4294901760L) >> 0x10), (int) (argb & 0xffffL));
        }

        public static RgbColor FromArgb(byte alpha, byte red, byte green, byte blue)
        {
            // Shifting by 8 places each byte in the high byte of the 16-bit range, so 0xFF becomes
            // 0xFF00, not 0xFFFF.
            return new RgbColor(alpha << 8, red << 8, green << 8, blue << 8);
        }

        public static RgbColor FromRgb(byte red, byte green, byte blue)
        {
            // Opaque alpha here is 0xFF00, matching the byte-shifted channels; FromRgb32 uses the
            // full 0xFFFF instead.
            return new RgbColor(0xff00, red << 8, green << 8, blue << 8);
        }

        public static RgbColor FromRgb32(int red, int green, int blue)
        {
            return new RgbColor(0xffff, red, green, blue);
        }

        public static RgbColor FromGdiplusColor(System.Drawing.Color color)
        {
            return FromArgb(color.A, color.R, color.G, color.B);
        }

        public static CmykColor FromCmyk32(int cyan, int magenta, int yellow, int black)
        {
            return new CmykColor(0xffff, cyan, magenta, yellow, black);
        }

        /// <summary>
        /// Uses the same byte layout as FromArgb32, with cyan, magenta, yellow and black in place
        /// of alpha, red, green and blue.
        /// </summary>
        public static CmykColor FromCmyk32(int cmyk)
        {
            return FromCmyk((byte) ((cmyk & -16777216) >> 0x18), (byte) ((cmyk & 0xff0000) >> 0x10), (byte) ((cmyk & 0xff00) >> 8), (byte) (cmyk & 0xff));
        }

        public static CmykColor FromCmyk64(long cmyk)
        {
            return FromCmyk32((int) ((ulong) (cmyk & -281474976710656L) >> 0x30), (int) ((cmyk & 281470681743360L) >> 0x20), (int) ((cmyk & 4294901760L) >> 0x10), (int) (cmyk & 0xffffL));
        }

        public static CmykColor FromAcmyk(byte alpha, byte cyan, byte magenta, byte yellow, byte black)
        {
            return new CmykColor(alpha << 8, cyan << 8, magenta << 8, yellow << 8, black << 8);
        }

        public static CmykColor FromAcmyk32(int alpha, int cyan, int magenta, int yellow, int black)
        {
            return new CmykColor(alpha, cyan, magenta, yellow, black);
        }

        public static CmykColor FromCmyk(byte cyan, byte magenta, byte yellow, byte black)
        {
            return new CmykColor(0xff00, cyan << 8, magenta << 8, yellow << 8, black << 8);
        }

        public static GrayScaleColor FromAGrayScale32(int alpha, int gray)
        {
            return new GrayScaleColor(alpha, gray);
        }

        /// <summary>
        /// Only the low 16 bits are read: alpha from the high byte and gray from the low byte.
        /// </summary>
        public static GrayScaleColor FromAGrayScale32(int alphaGrayScale)
        {
            return FromAGrayScale((byte) ((alphaGrayScale & 0xff00) >> 8), (byte) (alphaGrayScale & 0xff));
        }

        public static GrayScaleColor FromAGrayScale64(long alphaGrayScale)
        {
            return FromAGrayScale32((int) ((alphaGrayScale & 4294901760L) >> 0x10), (int) (alphaGrayScale & 0xffffL));
        }

        public static GrayScaleColor FromAGrayScale(byte alpha, byte gray)
        {
            return new GrayScaleColor(alpha << 8, gray << 8);
        }

        public static GrayScaleColor FromGrayScale(byte gray)
        {
            return new GrayScaleColor(0xff00, gray << 8);
        }

        public static GrayScaleColor FromGrayScale32(int gray)
        {
            return new GrayScaleColor(0xffff, gray);
        }

        internal static unsafe void InternalLock()
        {
            // uint.MaxValue is INFINITE for WaitForSingleObject, so this blocks until the mutex in
            // s_hSynchronizer is acquired. Each call must be paired with InternalUnlock on the
            // same thread.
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
            Validator.ValidateEnum("colorChannel", typeof(ColorChannel), colorChannel);
            // Validates the enum first, then translates the named channel into a position for this
            // color's ColorSpace and reads it by index.
            return GetChannel(Utils.GetColorChannelIndex(colorChannel, ColorSpace));
        }

        public virtual int GetChannel32(ColorChannel colorChannel)
        {
            Validator.ValidateEnum("colorChannel", typeof(ColorChannel), colorChannel);
            return GetChannel32(Utils.GetColorChannelIndex(colorChannel, ColorSpace));
        }

        /// <summary>
        /// Entry i holds the value of channel index i, so the order follows the color space's
        /// channel layout.
        /// </summary>
        public byte[] ToArray()
        {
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
