using System;

namespace Dalrivex.GraphicsMill
{
    public sealed partial class Rgb16Color
    {
        private ushort _b;
        private ushort _g;
        private ushort _r;
        private ushort _alpha16;

        public Rgb16Color(ushort r, ushort g, ushort b, ushort alpha16)
        {
            _r = r;
            _g = g;
            _b = b;
            _alpha16 = alpha16;
        }

        public ushort B { get { return _b; } set { _b = value; } }

        public ushort G { get { return _g; } set { _g = value; } }

        public ushort R { get { return _r; } set { _r = value; } }

        /// <summary>Gets the alpha, 16 bits.</summary>
        public ushort Alpha { get { return _alpha16; } }

        public override byte A { get { return (byte)(_alpha16 >> 8); } }
        public override int A32 { get { return _alpha16; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Rgb; } }
        public override int ChannelCount { get { return 4; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format64bppArgb; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _b;
                case 1: return _g;
                case 2: return _r;
                case 3: return _alpha16;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _b = (ushort)array[0];
            _g = (ushort)array[1];
            _r = (ushort)array[2];
            _alpha16 = (ushort)array[3];
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class GrayscaleColor
    {
        private byte _l;
        private byte _alpha;

        public GrayscaleColor(byte l)
            : this(l, 255)
        {
        }

        public GrayscaleColor(byte l, byte alpha)
        {
            _l = l;
            _alpha = alpha;
        }

        /// <summary>Creates the grayscale value of a colour of any colour space.</summary>
        public GrayscaleColor(Color color)
        {
            CopyChannelsFrom(color);
        }

        public byte L { get { return _l; } set { _l = value; } }

        public byte Alpha { get { return _alpha; } set { _alpha = value; } }

        public override byte A { get { return _alpha; } }
        public override int A32 { get { return _alpha * 257; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Grayscale; } }
        public override int ChannelCount { get { return 2; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format16bppAgrayscale; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _l * 257;
                case 1: return _alpha * 257;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _l = (byte)(array[0] >> 8);
            _alpha = (byte)(array[1] >> 8);
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class Grayscale16Color
    {
        private ushort _l;
        private ushort _alpha16;

        public Grayscale16Color(ushort l, ushort alpha16)
        {
            _l = l;
            _alpha16 = alpha16;
        }

        public ushort L { get { return _l; } set { _l = value; } }

        /// <summary>Gets the alpha, 16 bits.</summary>
        public ushort Alpha { get { return _alpha16; } }

        public override byte A { get { return (byte)(_alpha16 >> 8); } }
        public override int A32 { get { return _alpha16; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Grayscale; } }
        public override int ChannelCount { get { return 2; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format32bppAgrayscale; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _l;
                case 1: return _alpha16;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _l = (ushort)array[0];
            _alpha16 = (ushort)array[1];
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class LabColor
    {
        private byte _l;
        private byte _aChannel;
        private byte _bChannel;
        private byte _alpha;

        /// <summary>Creates a colour from the lightness, the signed a and b channels and the alpha.</summary>
        public LabColor(byte l, sbyte a, sbyte b, byte alpha)
        {
            _l = l;
            _aChannel = (byte)(a + 128);
            _bChannel = (byte)(b + 128);
            _alpha = alpha;
        }

        /// <summary>Creates the Lab value of a colour of any colour space.</summary>
        public LabColor(Color color)
        {
            CopyChannelsFrom(color);
        }

        public byte L { get { return _l; } set { _l = value; } }

        public byte Alpha { get { return _alpha; } set { _alpha = value; } }

        /// <summary>Gets the b channel, from -128 to 127.</summary>
        public sbyte B { get { return (sbyte)(_bChannel - 128); } }

        /// <summary>Gets the a channel.</summary>
        public override byte A { get { return (byte)_aChannel; } }
        public override int A32 { get { return _alpha * 257; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Lab; } }
        public override int ChannelCount { get { return 4; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format32bppAlab; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _l * 257;
                case 1: return _aChannel * 257;
                case 2: return _bChannel * 257;
                case 3: return _alpha * 257;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _l = (byte)(array[0] >> 8);
            _aChannel = (byte)(array[1] >> 8);
            _bChannel = (byte)(array[2] >> 8);
            _alpha = (byte)(array[3] >> 8);
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class Lab16Color
    {
        private ushort _l;
        private ushort _aChannel;
        private ushort _bChannel;
        private ushort _alpha16;

        public Lab16Color(ushort l, ushort aChannel, ushort bChannel, ushort alpha16)
        {
            _l = l;
            _aChannel = aChannel;
            _bChannel = bChannel;
            _alpha16 = alpha16;
        }

        public ushort L { get { return _l; } set { _l = value; } }

        /// <summary>Gets the b channel.</summary>
        public ushort B { get { return _bChannel; } }

        public ushort Alpha { get { return _alpha16; } }

        /// <summary>Gets the a channel.</summary>
        public override byte A { get { return (byte)(_aChannel >> 8); } }
        public override int A32 { get { return _alpha16; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Lab; } }
        public override int ChannelCount { get { return 4; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format64bppAlab; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _l;
                case 1: return _aChannel;
                case 2: return _bChannel;
                case 3: return _alpha16;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _l = (ushort)array[0];
            _aChannel = (ushort)array[1];
            _bChannel = (ushort)array[2];
            _alpha16 = (ushort)array[3];
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class Cmyk16Color
    {
        private ushort _c;
        private ushort _m;
        private ushort _y;
        private ushort _k;
        private ushort _alpha16;

        public Cmyk16Color(ushort c, ushort m, ushort y, ushort k, ushort alpha16)
        {
            _c = c;
            _m = m;
            _y = y;
            _k = k;
            _alpha16 = alpha16;
        }

        public ushort C { get { return _c; } set { _c = value; } }

        public ushort M { get { return _m; } set { _m = value; } }

        public ushort Y { get { return _y; } set { _y = value; } }

        public ushort K { get { return _k; } set { _k = value; } }

        /// <summary>Gets the alpha, 16 bits.</summary>
        public ushort Alpha { get { return _alpha16; } }

        public override byte A { get { return (byte)(_alpha16 >> 8); } }
        public override int A32 { get { return _alpha16; } }

        public override ColorSpace ColorSpace { get { return ColorSpace.Cmyk; } }
        public override int ChannelCount { get { return 5; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format80bppAcmyk; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _c;
                case 1: return _m;
                case 2: return _y;
                case 3: return _k;
                case 4: return _alpha16;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _c = (ushort)array[0];
            _m = (ushort)array[1];
            _y = (ushort)array[2];
            _k = (ushort)array[3];
            _alpha16 = (ushort)array[4];
        }

        public override System.Drawing.Color ToGdiplusColor()
        {
            return ColorCore.ToGdiplus(this);
        }

        public override int ToInt32()
        {
            return ColorCore.Pack32(this);
        }

        public override long ToInt64()
        {
            return ColorCore.Pack64(this);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    public sealed partial class IndexedColor
    {
        private int _index;

        public IndexedColor(int index)
        {
            _index = index;
        }

        /// <summary>Gets the index of the palette entry.</summary>
        public int Index { get { return _index; } set { _index = value; } }

        public override byte A { get { return 255; } }
        public override int A32 { get { return 65535; } }
        public override ColorSpace ColorSpace { get { return ColorSpace.Rgb; } }
        public override int ChannelCount { get { return 1; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format8bppIndexed; } }

        public override int GetChannel32(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return _index;
        }

        public override byte GetChannel(int index)
        {
            return (byte)GetChannel32(index);
        }

        internal override void ImportArray32(int[] array)
        {
            _index = array[0];
        }

        /// <summary>An entry index has no colour of its own; it reads as the gray level of the index.</summary>
        public override System.Drawing.Color ToGdiplusColor()
        {
            int level = Math.Max(0, Math.Min(255, _index));
            return System.Drawing.Color.FromArgb(level, level, level);
        }

        public override int ToInt32() { return _index; }

        public override long ToInt64() { return _index; }

        public override object Clone() { return MemberwiseClone(); }
    }

    public sealed partial class SpotColor
    {
        public SpotColor(Ink ink, int tint, int alpha)
        {
            if (ink == null)
                throw new ArgumentNullException("ink");
            _ink = ink;
            _tint = (byte)tint;
            _alpha = (byte)alpha;
        }

        public SpotColor(Ink ink, int tint)
            : this(ink, tint, 255)
        {
        }

        public override byte A { get { return _alpha; } }
        public override int A32 { get { return _alpha * 257; } }
        public override ColorSpace ColorSpace { get { return ColorSpace.Spot; } }
        public override int ChannelCount { get { return 2; } }
        public override PixelFormat PixelFormat { get { return PixelFormat.Format16bppAspot; } }

        public override int GetChannel32(int index)
        {
            switch (index)
            {
                case 0: return _tint * 257;
                case 1: return _alpha * 257;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }

        public override byte GetChannel(int index)
        {
            return (byte)(GetChannel32(index) >> 8);
        }

        internal override void ImportArray32(int[] array)
        {
            _tint = (byte)(array[0] >> 8);
            _alpha = (byte)(array[1] >> 8);
        }

        /// <summary>Gets the ink's alternative colour, lightened towards white as the tint falls.</summary>
        public override System.Drawing.Color ToGdiplusColor()
        {
            System.Drawing.Color c = _ink.AlternativeColor.ToGdiplusColor();
            Func<int, int> tint = v => 255 - (255 - v) * _tint / 255;
            return System.Drawing.Color.FromArgb(_alpha, tint(c.R), tint(c.G), tint(c.B));
        }

        public override int ToInt32() { return _alpha << 8 | _tint; }

        public override long ToInt64() { return (long)(_alpha * 257) << 16 | (long)(_tint * 257); }

        public override object Clone() { return new SpotColor((Ink)_ink.Clone(), _tint, _alpha); }
    }

    public sealed partial class CmykColor
    {
        public CmykColor(byte cyan, byte magenta, byte yellow, byte black, byte alpha)
            : this((int)alpha * 257, cyan * 257, magenta * 257, yellow * 257, black * 257)
        {
        }

        public CmykColor(byte cyan, byte magenta, byte yellow, byte black)
            : this(cyan, magenta, yellow, black, (byte)255)
        {
        }

        /// <summary>Creates the CMYK value of a colour of any colour space.</summary>
        public CmykColor(Color color)
        {
            CopyChannelsFrom(color);
        }
    }

    public partial class RgbColor
    {
        /// <summary>Creates an opaque colour from 8-bit channels.</summary>
        public RgbColor(byte red, byte green, byte blue)
            : this(red, green, blue, byte.MaxValue)
        {
        }

        /// <summary>Creates a colour from 8-bit channels.</summary>
        public RgbColor(byte red, byte green, byte blue, byte alpha)
            : this((int)alpha * 257, red * 257, green * 257, blue * 257)
        {
        }

        /// <summary>Creates the RGB value of a colour of any colour space.</summary>
        public RgbColor(Color color)
        {
            CopyChannelsFrom(color);
        }
    }

    /// <summary>Conversions shared by the colour classes.</summary>
    internal static class ColorCore
    {
        private static void Rgba(Color color, out int r, out int g, out int b, out int a)
        {
            ushort[] channels = color.GetPixelChannels();
            PixelAccess.ToRgba(color.PixelFormat, null, channels, out r, out g, out b, out a);
        }

        public static System.Drawing.Color ToGdiplus(Color color)
        {
            int r, g, b, a;
            Rgba(color, out r, out g, out b, out a);
            return System.Drawing.Color.FromArgb(a >> 8, r >> 8, g >> 8, b >> 8);
        }

        /// <summary>Packs the channels, 8 bits each, the first channel in the lowest byte.</summary>
        public static int Pack32(Color color)
        {
            int value = 0;
            for (int i = 0; i < Math.Min(4, color.ChannelCount); i++)
                value |= color.GetChannel(i) << (8 * i);
            return value;
        }

        /// <summary>Packs the channels, 16 bits each, the first channel in the lowest bits.</summary>
        public static long Pack64(Color color)
        {
            long value = 0;
            for (int i = 0; i < Math.Min(4, color.ChannelCount); i++)
                value |= (long)(ushort)color.GetChannel32(i) << (16 * i);
            return value;
        }
    }
}
