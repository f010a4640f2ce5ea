using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Reads and writes the pixels of a bitmap's buffer channel by channel. Channels are kept in
    /// memory order (blue, green, red, alpha for RGB; cyan, magenta, yellow, black, alpha for CMYK;
    /// lightness, alpha for grayscale), 8 or 16 bits each; values are handed out scaled to 16 bits.
    /// </summary>
    internal sealed unsafe class PixelAccess
    {
        private readonly byte* _scan0;
        private readonly int _stride;
        private readonly PixelFormat _format;
        private readonly int _channels;
        private readonly int _bits;
        private readonly ColorPalette _palette;

        public PixelAccess(Bitmap bitmap)
        {
            _scan0 = (byte*)bitmap.Scan0;
            _stride = bitmap.Stride;
            _format = bitmap.PixelFormat;
            _channels = _format.Channels;
            _bits = _format.Size;
            _palette = bitmap.Palette;
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Channels
        {
            get { return _channels; }
        }

        public PixelFormat Format
        {
            get { return _format; }
        }

        /// <summary>Gets the index of the alpha channel, or -1.</summary>
        public int AlphaIndex
        {
            get { return _format.HasAlpha ? _channels - 1 : -1; }
        }

        /// <summary>Reads the channels of a pixel, scaled to 16 bits.</summary>
        public void Get(int x, int y, ushort[] values)
        {
            byte* row = _scan0 + (long)y * _stride;
            if (_format.IsIndexed)
            {
                values[0] = (ushort)GetIndex(row, x);
                return;
            }
            if (_format.IsExtended)
            {
                ushort* p = (ushort*)row + x * _channels;
                for (int c = 0; c < _channels; c++)
                    values[c] = p[c];
            }
            else
            {
                byte* p = row + x * _channels;
                for (int c = 0; c < _channels; c++)
                    values[c] = (ushort)(p[c] * 257);
            }
        }

        /// <summary>Writes the channels of a pixel given in 16 bits.</summary>
        public void Set(int x, int y, ushort[] values)
        {
            byte* row = _scan0 + (long)y * _stride;
            if (_format.IsIndexed)
            {
                SetIndex(row, x, values[0]);
                return;
            }
            if (_format.IsExtended)
            {
                ushort* p = (ushort*)row + x * _channels;
                for (int c = 0; c < _channels; c++)
                    p[c] = values[c];
            }
            else
            {
                byte* p = row + x * _channels;
                for (int c = 0; c < _channels; c++)
                    p[c] = (byte)((values[c] + 128) / 257);
            }
        }

        private int GetIndex(byte* row, int x)
        {
            switch (_bits)
            {
                case 1: return (row[x >> 3] >> (7 - (x & 7))) & 1;
                case 4: return (row[x >> 1] >> ((x & 1) == 0 ? 4 : 0)) & 0xF;
                default: return row[x];
            }
        }

        private void SetIndex(byte* row, int x, int index)
        {
            switch (_bits)
            {
                case 1:
                    int shift = 7 - (x & 7);
                    row[x >> 3] = (byte)((row[x >> 3] & ~(1 << shift)) | ((index & 1) << shift));
                    break;
                case 4:
                    int s4 = (x & 1) == 0 ? 4 : 0;
                    row[x >> 1] = (byte)((row[x >> 1] & ~(0xF << s4)) | ((index & 0xF) << s4));
                    break;
                default:
                    row[x] = (byte)index;
                    break;
            }
        }

        /// <summary>Reads a pixel as 16-bit red, green, blue and alpha.</summary>
        public void GetRgba(int x, int y, ushort[] buffer, out int r, out int g, out int b, out int a)
        {
            Get(x, y, buffer);
            ToRgba(_format, _palette, buffer, out r, out g, out b, out a);
        }

        /// <summary>Writes a pixel given as 16-bit red, green, blue and alpha.</summary>
        public void SetRgba(int x, int y, ushort[] buffer, int r, int g, int b, int a)
        {
            FromRgba(_format, _palette, r, g, b, a, buffer);
            Set(x, y, buffer);
        }

        /// <summary>Converts the channels of a pixel of the format to 16-bit red, green, blue and alpha.</summary>
        public static void ToRgba(PixelFormat format, ColorPalette palette, ushort[] v, out int r, out int g, out int b, out int a)
        {
            a = 65535;
            if (format.IsIndexed)
            {
                System.Drawing.Color c = palette != null && v[0] < palette.Count ? palette[v[0]].ToGdiplusColor() : System.Drawing.Color.FromArgb(v[0] * 255 / ((1 << format.Size) - 1), v[0] * 255 / ((1 << format.Size) - 1), v[0] * 255 / ((1 << format.Size) - 1));
                r = c.R * 257; g = c.G * 257; b = c.B * 257; a = c.A * 257;
                return;
            }
            switch (format.ColorSpace)
            {
                case ColorSpace.Grayscale:
                case ColorSpace.Spot:
                    r = g = b = format.IsSpot ? 65535 - v[0] : v[0];
                    if (format.HasAlpha) a = v[1];
                    break;
                case ColorSpace.Cmyk:
                    int k = v[3];
                    r = (int)((65535L - v[0]) * (65535 - k) / 65535);
                    g = (int)((65535L - v[1]) * (65535 - k) / 65535);
                    b = (int)((65535L - v[2]) * (65535 - k) / 65535);
                    if (format.HasAlpha) a = v[4];
                    break;
                case ColorSpace.Lab:
                    LabToRgb(v[0] / 655.35, v[1] / 257.0 - 128, v[2] / 257.0 - 128, out r, out g, out b);
                    if (format.HasAlpha) a = v[3];
                    break;
                default:
                    b = v[0]; g = v[1]; r = v[2];
                    if (format.HasAlpha) a = v[3];
                    break;
            }
        }

        /// <summary>Converts 16-bit red, green, blue and alpha to the channels of a pixel of the format.</summary>
        public static void FromRgba(PixelFormat format, ColorPalette palette, int r, int g, int b, int a, ushort[] v)
        {
            if (format.IsIndexed)
            {
                v[0] = (ushort)Nearest(format, palette, r >> 8, g >> 8, b >> 8, a >> 8);
                return;
            }
            switch (format.ColorSpace)
            {
                case ColorSpace.Grayscale:
                case ColorSpace.Spot:
                    int l = (r * 299 + g * 587 + b * 114) / 1000;
                    v[0] = (ushort)(format.IsSpot ? 65535 - l : l);
                    if (format.HasAlpha) v[1] = (ushort)a;
                    break;
                case ColorSpace.Cmyk:
                    int max = Math.Max(r, Math.Max(g, b));
                    int k = 65535 - max;
                    v[0] = (ushort)(max == 0 ? 0 : (long)(max - r) * 65535 / max);
                    v[1] = (ushort)(max == 0 ? 0 : (long)(max - g) * 65535 / max);
                    v[2] = (ushort)(max == 0 ? 0 : (long)(max - b) * 65535 / max);
                    v[3] = (ushort)k;
                    if (format.HasAlpha) v[4] = (ushort)a;
                    break;
                case ColorSpace.Lab:
                    double L, A, B;
                    RgbToLab(r, g, b, out L, out A, out B);
                    v[0] = (ushort)Math.Max(0, Math.Min(65535, L * 655.35));
                    v[1] = (ushort)Math.Max(0, Math.Min(65535, (A + 128) * 257));
                    v[2] = (ushort)Math.Max(0, Math.Min(65535, (B + 128) * 257));
                    if (format.HasAlpha) v[3] = (ushort)a;
                    break;
                default:
                    v[0] = (ushort)b; v[1] = (ushort)g; v[2] = (ushort)r;
                    if (format.Channels > 3) v[3] = (ushort)(format.HasAlpha ? a : 65535);
                    break;
            }
        }

        private static int Nearest(PixelFormat format, ColorPalette palette, int r, int g, int b, int a)
        {
            if (palette == null || palette.Count == 0)
                return ((r * 299 + g * 587 + b * 114) / 1000) * ((1 << format.Size) - 1) / 255;
            int best = 0;
            long bestDistance = long.MaxValue;
            for (int i = 0; i < palette.Count; i++)
            {
                System.Drawing.Color c = palette[i].ToGdiplusColor();
                long d = (long)(c.R - r) * (c.R - r) + (long)(c.G - g) * (c.G - g) + (long)(c.B - b) * (c.B - b) + (long)(c.A - a) * (c.A - a);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = i;
                }
            }
            return best;
        }

        private static double Linear(double c)
        {
            return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        private static double Gamma(double c)
        {
            return c <= 0.0031308 ? c * 12.92 : 1.055 * Math.Pow(c, 1 / 2.4) - 0.055;
        }

        private static void RgbToLab(int r16, int g16, int b16, out double L, out double A, out double B)
        {
            double r = Linear(r16 / 65535.0), g = Linear(g16 / 65535.0), b = Linear(b16 / 65535.0);
            double x = (0.4124 * r + 0.3576 * g + 0.1805 * b) / 0.95047;
            double y = 0.2126 * r + 0.7152 * g + 0.0722 * b;
            double z = (0.0193 * r + 0.1192 * g + 0.9505 * b) / 1.08883;
            Func<double, double> f = t => t > 0.008856 ? Math.Pow(t, 1.0 / 3) : 7.787 * t + 16.0 / 116;
            L = 116 * f(y) - 16;
            A = 500 * (f(x) - f(y));
            B = 200 * (f(y) - f(z));
        }

        private static void LabToRgb(double L, double A, double B, out int r, out int g, out int b)
        {
            double fy = (L + 16) / 116, fx = fy + A / 500, fz = fy - B / 200;
            Func<double, double> fi = t => t * t * t > 0.008856 ? t * t * t : (t - 16.0 / 116) / 7.787;
            double x = fi(fx) * 0.95047, y = fi(fy), z = fi(fz) * 1.08883;
            double rl = 3.2406 * x - 1.5372 * y - 0.4986 * z;
            double gl = -0.9689 * x + 1.8758 * y + 0.0415 * z;
            double bl = 0.0557 * x - 0.2040 * y + 1.0570 * z;
            r = (int)Math.Round(Math.Max(0, Math.Min(1, Gamma(rl))) * 65535);
            g = (int)Math.Round(Math.Max(0, Math.Min(1, Gamma(gl))) * 65535);
            b = (int)Math.Round(Math.Max(0, Math.Min(1, Gamma(bl))) * 65535);
        }
    }
}
