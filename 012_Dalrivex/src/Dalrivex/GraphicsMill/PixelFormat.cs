using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Represents a pixel format: colour space, bits per pixel, alpha, indexing and channel depth.
    /// The properties are read from the bits of the format code: the second byte is the number of
    /// bits per pixel, the third byte holds the flags and the fourth byte the colour space.
    /// </summary>
    [Serializable]
    public struct PixelFormat : IEquatable<PixelFormat>
    {
        private const int IndexedFlag = 0x01;
        private const int AlphaFlag = 0x04;
        private const int ExtendedFlag = 0x10;

        private readonly PixelFormatEnum _value;

        internal PixelFormat(PixelFormatEnum value)
        {
            _value = value;
        }

        public static readonly PixelFormat FormatUnknown = new PixelFormat(PixelFormatEnum.FormatUnknown);
        public static readonly PixelFormat Format1bppIndexed = new PixelFormat(PixelFormatEnum.Format1bppIndexed);
        public static readonly PixelFormat Format4bppIndexed = new PixelFormat(PixelFormatEnum.Format4bppIndexed);
        public static readonly PixelFormat Format8bppIndexed = new PixelFormat(PixelFormatEnum.Format8bppIndexed);
        public static readonly PixelFormat Format16bppGrayscale = new PixelFormat(PixelFormatEnum.Format16bppGrayscale);
        public static readonly PixelFormat Format24bppRgb = new PixelFormat(PixelFormatEnum.Format24bppRgb);
        public static readonly PixelFormat Format32bppRgb = new PixelFormat(PixelFormatEnum.Format32bppRgb);
        public static readonly PixelFormat Format32bppArgb = new PixelFormat(PixelFormatEnum.Format32bppArgb);
        public static readonly PixelFormat Format48bppRgb = new PixelFormat(PixelFormatEnum.Format48bppRgb);
        public static readonly PixelFormat Format64bppArgb = new PixelFormat(PixelFormatEnum.Format64bppArgb);
        public static readonly PixelFormat Format32bppCmyk = new PixelFormat(PixelFormatEnum.Format32bppCmyk);
        public static readonly PixelFormat Format40bppAcmyk = new PixelFormat(PixelFormatEnum.Format40bppAcmyk);
        public static readonly PixelFormat Format8bppGrayscale = new PixelFormat(PixelFormatEnum.Format8bppGrayscale);
        public static readonly PixelFormat Format16bppAgrayscale = new PixelFormat(PixelFormatEnum.Format16bppAgrayscale);
        public static readonly PixelFormat Format32bppAgrayscale = new PixelFormat(PixelFormatEnum.Format32bppAgrayscale);
        public static readonly PixelFormat Format64bppCmyk = new PixelFormat(PixelFormatEnum.Format64bppCmyk);
        public static readonly PixelFormat Format80bppAcmyk = new PixelFormat(PixelFormatEnum.Format80bppAcmyk);
        public static readonly PixelFormat Format24bppLab = new PixelFormat(PixelFormatEnum.Format24bppLab);
        public static readonly PixelFormat Format48bppLab = new PixelFormat(PixelFormatEnum.Format48bppLab);
        public static readonly PixelFormat Format32bppAlab = new PixelFormat(PixelFormatEnum.Format32bppAlab);
        public static readonly PixelFormat Format64bppAlab = new PixelFormat(PixelFormatEnum.Format64bppAlab);
        public static readonly PixelFormat Format8bppSpot = new PixelFormat(PixelFormatEnum.Format8bppSpot);
        public static readonly PixelFormat Format16bppAspot = new PixelFormat(PixelFormatEnum.Format16bppAspot);
        public static readonly PixelFormat Format16bppSpot = new PixelFormat(PixelFormatEnum.Format16bppSpot);
        public static readonly PixelFormat Format32bppAspot = new PixelFormat(PixelFormatEnum.Format32bppAspot);

        private static readonly PixelFormatEnum[] s_all = (PixelFormatEnum[])Enum.GetValues(typeof(PixelFormatEnum));

        /// <summary>Gets every defined pixel format except the unknown one.</summary>
        internal static System.Collections.Generic.IEnumerable<PixelFormat> Known
        {
            get
            {
                foreach (PixelFormatEnum value in s_all)
                {
                    if (value != PixelFormatEnum.FormatUnknown)
                        yield return new PixelFormat(value);
                }
            }
        }

        /// <summary>Gets the number of bits per pixel.</summary>
        public int Size
        {
            get { return ((int)_value >> 8) & 0xFF; }
        }

        private int Flags
        {
            get { return ((int)_value >> 16) & 0xFF; }
        }

        /// <summary>Gets the colour space.</summary>
        public ColorSpace ColorSpace
        {
            get { return (ColorSpace)((int)_value & unchecked((int)0xFF000000)); }
        }

        public bool HasAlpha { get { return (Flags & AlphaFlag) != 0; } }

        public bool IsIndexed { get { return (Flags & IndexedFlag) != 0; } }

        /// <summary>Gets a value indicating whether each channel takes 16 bits.</summary>
        public bool IsExtended { get { return (Flags & ExtendedFlag) != 0; } }

        public bool IsRgb { get { return ColorSpace == ColorSpace.Rgb; } }

        public bool IsCmyk { get { return ColorSpace == ColorSpace.Cmyk; } }

        public bool IsGrayscale { get { return ColorSpace == ColorSpace.Grayscale; } }

        public bool IsLab { get { return ColorSpace == ColorSpace.Lab; } }

        public bool IsSpot { get { return ColorSpace == ColorSpace.Spot; } }

        /// <summary>Gets the number of channels, alpha included; an indexed format has one.</summary>
        public int Channels
        {
            get
            {
                if (IsIndexed)
                    return 1;
                int colour;
                switch (ColorSpace)
                {
                    case ColorSpace.Cmyk: colour = 4; break;
                    case ColorSpace.Grayscale:
                    case ColorSpace.Spot: colour = 1; break;
                    default: colour = 3; break;
                }
                // The 32-bit RGB format without alpha keeps an unused fourth byte.
                if (_value == PixelFormatEnum.Format32bppRgb)
                    return 4;
                return colour + (HasAlpha ? 1 : 0);
            }
        }

        /// <summary>Gets the pixel format with an alpha channel added to this one, or this one when none is defined.</summary>
        public static PixelFormat AddAlpha(PixelFormat format)
        {
            if (format.HasAlpha || format.IsIndexed)
                return format;
            if (format._value == PixelFormatEnum.Format32bppRgb)
                return Format32bppArgb;
            return Find(format.ColorSpace, format.IsExtended, true, format);
        }

        /// <summary>Gets the pixel format with the alpha channel of this one removed.</summary>
        public static PixelFormat DiscardAlpha(PixelFormat format)
        {
            if (!format.HasAlpha)
                return format;
            return Find(format.ColorSpace, format.IsExtended, false, format);
        }

        /// <summary>Gets the pixel format of 8 bits per channel with the colour space and alpha of an extended one; other formats are returned as they are.</summary>
        public static PixelFormat ConvertToSimple(PixelFormat format)
        {
            if (!format.IsExtended)
                return format;
            return Find(format.ColorSpace, false, format.HasAlpha, format);
        }

        public PixelFormat AddAlpha()
        {
            return AddAlpha(this);
        }

        public PixelFormat DiscardAlpha()
        {
            return DiscardAlpha(this);
        }

        private static PixelFormat Find(ColorSpace colorSpace, bool extended, bool alpha, PixelFormat fallback)
        {
            foreach (PixelFormatEnum value in s_all)
            {
                PixelFormat candidate = new PixelFormat(value);
                if (value != PixelFormatEnum.FormatUnknown && value != PixelFormatEnum.Format32bppRgb && !candidate.IsIndexed
                    && candidate.ColorSpace == colorSpace && candidate.IsExtended == extended && candidate.HasAlpha == alpha)
                {
                    return candidate;
                }
            }
            return fallback;
        }

        internal PixelFormatEnum Value
        {
            get { return _value; }
        }

        public static implicit operator PixelFormat(PixelFormatEnum value)
        {
            return new PixelFormat(value);
        }

        public static explicit operator PixelFormatEnum(PixelFormat value)
        {
            return value._value;
        }

        public static explicit operator int(PixelFormat value)
        {
            return (int)value._value;
        }

        public static bool operator ==(PixelFormat a, PixelFormat b)
        {
            return a._value == b._value;
        }

        public static bool operator !=(PixelFormat a, PixelFormat b)
        {
            return a._value != b._value;
        }

        public bool Equals(PixelFormat other)
        {
            return _value == other._value;
        }

        public override bool Equals(object obj)
        {
            return obj is PixelFormat && Equals((PixelFormat)obj);
        }

        public override int GetHashCode()
        {
            return (int)_value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
