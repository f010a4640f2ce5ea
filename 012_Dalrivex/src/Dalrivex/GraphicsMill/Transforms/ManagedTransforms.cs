using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>A transform that can be applied to a bitmap.</summary>
    public interface IBitmapTransform
    {
        Bitmap Apply(Bitmap source);
    }

    /// <summary>Base class of the transforms that work pixel by pixel.</summary>
    public abstract class MaskTransform : Transform
    {
        protected MaskTransform(string name)
            : base(name)
        {
        }
    }

    /// <summary>Helpers shared by the transforms.</summary>
    internal static class TransformHelper
    {
        /// <summary>Creates an empty bitmap like the source, with its resolution, palette and profile.</summary>
        public static Bitmap CreateLike(Bitmap source, int width, int height, PixelFormat format)
        {
            Bitmap result = new Bitmap(width, height, format);
            result.DpiX = source.DpiX;
            result.DpiY = source.DpiY;
            if (format.IsIndexed && source.PixelFormat.IsIndexed && source.Palette != null)
                result.PaletteInternal = (ColorPalette)source.Palette.Clone();
            result.ColorProfile = source.ColorProfile;
            return result;
        }

        /// <summary>Converts an indexed bitmap to 32-bit ARGB so that its pixels can be mixed.</summary>
        public static Bitmap Direct(Bitmap source)
        {
            if (!source.PixelFormat.IsIndexed)
                return source;
            return new ColorConverter(PixelFormat.Format32bppArgb).Process(source);
        }
    }

    /// <summary>Converts an image to another pixel format.</summary>
    public class ColorConverter : Transform
    {
        public ColorConverter()
            : base("ColorConverter")
        {
        }

        public ColorConverter(PixelFormat destinationPixelFormat)
            : this()
        {
            DestinationPixelFormat = destinationPixelFormat;
        }

        public PixelFormat DestinationPixelFormat { get; set; }

        public ColorProfile DestinationProfile { get; set; }

        public ColorPalette Palette { get; set; }

        public ColorManagementEngine ColorManagementEngine { get; set; }

        public ColorTransformationIntent TransformationIntent { get; set; }

        public DitheringType Dithering { get; set; }

        /// <summary>Gets or sets the profile taken for a source image that carries none.</summary>
        public ColorProfile DefaultSourceProfile { get; set; }

        /// <summary>Gets or sets the ink a spot-colour destination is printed with.</summary>
        public Ink Ink { get; set; }

        public float DitheringIntensity { get; set; }

        /// <summary>Gets or sets the colour that replaces transparency when alpha is dropped.</summary>
        public Color BackgroundColor { get; set; }

        /// <summary>Converts a colour to the colour space of the destination pixel format.</summary>
        public Color ConvertColor(Color color)
        {
            if (color == null)
                throw new ArgumentNullException("color");
            ColorSpace target = DestinationPixelFormat.IsIndexed ? ColorSpace.Rgb : DestinationPixelFormat.ColorSpace;
            return color.ConvertColorSpace(target);
        }

        /// <summary>Gets the palette an indexed format gets when none is given: black and white, 16 grays, or the web-safe colours.</summary>
        private static ColorPalette DefaultPalette(int bitsPerPixel)
        {
            if (bitsPerPixel == 1)
                return new ColorPalette(ColorPaletteType.BlackWhite);
            if (bitsPerPixel == 4)
            {
                ColorPalette grays = new ColorPalette();
                for (int i = 0; i < 16; i++)
                    grays.Add(RgbColor.FromRgb((byte)(i * 17), (byte)(i * 17), (byte)(i * 17)));
                return grays;
            }
            return new ColorPalette(ColorPaletteType.WebSafe);
        }

        internal override Bitmap Process(Bitmap image)
        {
            PixelFormat target = DestinationPixelFormat == PixelFormat.FormatUnknown ? image.PixelFormat : DestinationPixelFormat;
            Bitmap result = TransformHelper.CreateLike(image, image.Width, image.Height, target);
            if (target.IsIndexed)
                result.PaletteInternal = Palette ?? (image.PixelFormat.IsIndexed && image.Palette != null && image.PixelFormat.Size <= target.Size
                    ? (ColorPalette)image.Palette.Clone()
                    : DefaultPalette(target.Size));
            if (DestinationProfile != null)
                result.ColorProfile = DestinationProfile;
            if (Ink != null && target.IsSpot)
                result.Ink = Ink;

            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            ushort[] buffer = new ushort[5];
            int br = 65535, bg = 65535, bb = 65535;
            if (BackgroundColor != null)
            {
                System.Drawing.Color c = BackgroundColor.ToGdiplusColor();
                br = c.R * 257; bg = c.G * 257; bb = c.B * 257;
            }
            bool dropAlpha = image.HasAlpha && !target.HasAlpha && BackgroundColor != null;
            bool sameSpace = !image.PixelFormat.IsIndexed && !target.IsIndexed && image.PixelFormat.ColorSpace == target.ColorSpace;
            int colourChannels = sameSpace ? Math.Min(from.Channels - (image.PixelFormat.HasAlpha ? 1 : 0), to.Channels - (target.HasAlpha ? 1 : 0)) : 0;
            ushort[] output = new ushort[5];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (sameSpace && !dropAlpha)
                    {
                        from.Get(x, y, buffer);
                        ushort alpha = image.PixelFormat.HasAlpha ? buffer[from.Channels - 1] : (ushort)65535;
                        for (int c = 0; c < to.Channels; c++)
                            output[c] = c < colourChannels ? buffer[c] : (ushort)65535;
                        if (target.HasAlpha)
                            output[to.Channels - 1] = alpha;
                        to.Set(x, y, output);
                        continue;
                    }
                    int r, g, b, a;
                    from.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    if (dropAlpha)
                    {
                        r = (r * a + br * (65535 - a)) / 65535;
                        g = (g * a + bg * (65535 - a)) / 65535;
                        b = (b * a + bb * (65535 - a)) / 65535;
                        a = 65535;
                    }
                    to.SetRgba(x, y, output, r, g, b, a);
                }
            }
            GC.KeepAlive(image);
            return result;
        }
    }

    /// <summary>Resizes an image.</summary>
    public sealed class Resize : Transform
    {
        public Resize()
            : base("Resize")
        {
            InterpolationMode = ResizeInterpolationMode.Medium;
        }

        public Resize(int width, int height)
            : this(width, height, ResizeInterpolationMode.Medium)
        {
        }

        public Resize(int width, int height, ResizeInterpolationMode interpolationMode)
            : this(width, height, interpolationMode, ResizeMode.Resize)
        {
        }

        public Resize(int width, int height, ResizeInterpolationMode interpolationMode, ResizeMode resizeMode)
            : this()
        {
            if (width < 0 || height < 0)
                throw new ArgumentOutOfRangeException(width < 0 ? "width" : "height", ExceptionMessages.NEGATIVE_IMAGE_SIZE);
            Width = width;
            Height = height;
            InterpolationMode = interpolationMode;
            ResizeMode = resizeMode;
        }

        public Resize(Size size)
            : this(size.Width, size.Height)
        {
        }

        public Resize(Size size, ResizeInterpolationMode interpolationMode)
            : this(size.Width, size.Height, interpolationMode)
        {
        }

        public Resize(Size size, ResizeInterpolationMode interpolationMode, ResizeMode resizeMode)
            : this(size.Width, size.Height, interpolationMode, resizeMode)
        {
        }

        public Resize(Size size, ResizeMode resizeMode)
            : this(size.Width, size.Height, ResizeInterpolationMode.Medium, resizeMode)
        {
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public ResizeInterpolationMode InterpolationMode { get; set; }

        public ResizeMode ResizeMode { get; set; }

        /// <summary>Gets the size an image of the given size gets when resized to the target size in the given mode.</summary>
        public static Size CalculateDimensions(Size imageSize, Size targetSize, ResizeMode resizeMode)
        {
            return new Resize(targetSize, resizeMode).GetTargetSize(imageSize.Width, imageSize.Height);
        }

        /// <summary>Gets the size the image gets: a zero side keeps the aspect ratio; Fit keeps it inside the box, Fill covers the box.</summary>
        internal Size GetTargetSize(int width, int height)
        {
            int w = Width, h = Height;
            if (w == 0 && h == 0)
                return new Size(width, height);
            if (w == 0)
                return new Size(Math.Max(1, (int)Math.Round((double)width * h / height)), h);
            if (h == 0)
                return new Size(w, Math.Max(1, (int)Math.Round((double)height * w / width)));
            if (ResizeMode == ResizeMode.Fit || ResizeMode == ResizeMode.Shrink || ResizeMode == ResizeMode.Fill || ResizeMode == ResizeMode.Cover)
            {
                double sx = (double)w / width, sy = (double)h / height;
                double s = ResizeMode == ResizeMode.Fill || ResizeMode == ResizeMode.Cover ? Math.Max(sx, sy) : Math.Min(sx, sy);
                if (ResizeMode == ResizeMode.Shrink && s >= 1)
                    return new Size(width, height);
                return new Size(Math.Max(1, (int)Math.Round(width * s)), Math.Max(1, (int)Math.Round(height * s)));
            }
            return new Size(w, h);
        }

        internal override Bitmap Process(Bitmap image)
        {
            Size size = GetTargetSize(image.Width, image.Height);
            bool nearest = InterpolationMode == ResizeInterpolationMode.NearestNeighbour || image.PixelFormat.IsIndexed;
            Bitmap result = TransformHelper.CreateLike(image, size.Width, size.Height, image.PixelFormat);
            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            int channels = from.Channels;
            ushort[] p00 = new ushort[channels], p01 = new ushort[channels], p10 = new ushort[channels], p11 = new ushort[channels], output = new ushort[channels];
            double scaleX = (double)image.Width / Math.Max(1, size.Width), scaleY = (double)image.Height / Math.Max(1, size.Height);
            for (int y = 0; y < size.Height; y++)
            {
                double sy = (y + 0.5) * scaleY - 0.5;
                for (int x = 0; x < size.Width; x++)
                {
                    double sx = (x + 0.5) * scaleX - 0.5;
                    if (nearest)
                    {
                        from.Get(Clamp((int)((x + 0.5) * scaleX), image.Width), Clamp((int)((y + 0.5) * scaleY), image.Height), output);
                    }
                    else
                    {
                        int x0 = Clamp((int)Math.Floor(sx), image.Width), y0 = Clamp((int)Math.Floor(sy), image.Height);
                        int x1 = Clamp(x0 + 1, image.Width), y1 = Clamp(y0 + 1, image.Height);
                        double fx = Math.Max(0, Math.Min(1, sx - Math.Floor(sx))), fy = Math.Max(0, Math.Min(1, sy - Math.Floor(sy)));
                        from.Get(x0, y0, p00); from.Get(x1, y0, p01); from.Get(x0, y1, p10); from.Get(x1, y1, p11);
                        for (int c = 0; c < channels; c++)
                        {
                            double top = p00[c] + (p01[c] - p00[c]) * fx;
                            double bottom = p10[c] + (p11[c] - p10[c]) * fx;
                            output[c] = (ushort)Math.Round(top + (bottom - top) * fy);
                        }
                    }
                    to.Set(x, y, output);
                }
            }
            GC.KeepAlive(image);
            return result;
        }

        private static int Clamp(int value, int size)
        {
            return value < 0 ? 0 : value >= size ? size - 1 : value;
        }

        public static Bitmap Apply(Bitmap source, int width, int height, ResizeInterpolationMode interpolationMode)
        {
            return ApplyAndDeleteTransform(source, new Resize(width, height, interpolationMode));
        }
    }

    /// <summary>Cuts a rectangle out of an image.</summary>
    public sealed class Crop : Transform
    {
        public Crop()
            : base("Crop")
        {
        }

        public Crop(Rectangle rectangle)
            : this()
        {
            Rectangle = rectangle;
        }

        public Crop(int x, int y, int width, int height)
            : this(new Rectangle(x, y, width, height))
        {
        }

        public Crop(RectangleF rectangle)
            : this(Rectangle.Round(rectangle))
        {
        }

        public Rectangle Rectangle { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Rectangle r = Rectangle.Intersect(Rectangle, new Rectangle(0, 0, image.Width, image.Height));
            if (r.Width <= 0 || r.Height <= 0)
                throw new ArgumentException(ExceptionMessages.INVALID_RECTANGLE);
            Bitmap result = TransformHelper.CreateLike(image, r.Width, r.Height, image.PixelFormat);
            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            ushort[] values = new ushort[Math.Max(1, from.Channels)];
            for (int y = 0; y < r.Height; y++)
                for (int x = 0; x < r.Width; x++)
                {
                    from.Get(r.X + x, r.Y + y, values);
                    to.Set(x, y, values);
                }
            GC.KeepAlive(image);
            return result;
        }
    }

    /// <summary>Rotates an image about its centre; quarter turns are exact, other angles enlarge the canvas and fill the corners with the background colour.</summary>
    public sealed class Rotate : Transform
    {
        public Rotate()
            : base("Rotate")
        {
        }

        public Rotate(float angle)
            : this()
        {
            Angle = angle;
        }

        public Rotate(float angle, Color backgroundColor, InterpolationMode interpolationMode)
            : this(angle)
        {
            BackgroundColor = backgroundColor;
            InterpolationMode = interpolationMode;
        }

        public float Angle { get; set; }

        public Color BackgroundColor { get; set; }

        public InterpolationMode InterpolationMode { get; set; }

        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            double radians = Angle * Math.PI / 180;
            double cos = Math.Cos(radians), sin = Math.Sin(radians);
            if (Math.Abs(cos) < 1e-9) cos = 0;
            if (Math.Abs(sin) < 1e-9) sin = 0;
            int width = (int)Math.Round(Math.Abs(image.Width * cos) + Math.Abs(image.Height * sin));
            int height = (int)Math.Round(Math.Abs(image.Width * sin) + Math.Abs(image.Height * cos));
            Bitmap result = TransformHelper.CreateLike(image, width, height, image.PixelFormat);
            if (BackgroundColor != null)
                result.Fill(BackgroundColor);
            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            ushort[] values = new ushort[from.Channels];
            double cx = image.Width / 2.0, cy = image.Height / 2.0, ox = width / 2.0, oy = height / 2.0;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    double dx = x + 0.5 - ox, dy = y + 0.5 - oy;
                    int sx = (int)Math.Floor(dx * cos + dy * sin + cx);
                    int sy = (int)Math.Floor(-dx * sin + dy * cos + cy);
                    if (sx < 0 || sy < 0 || sx >= image.Width || sy >= image.Height)
                        continue;
                    from.Get(sx, sy, values);
                    to.Set(x, y, values);
                }
            if (!ReferenceEquals(image, source))
                image.Dispose();
            return result;
        }
    }

    /// <summary>Multiplies the alpha channel by a value or by a mask image.</summary>
    public sealed class ScaleAlpha : Transform
    {
        public ScaleAlpha(float alphaRatio)
            : base("ScaleAlpha")
        {
            AlphaRatio = alphaRatio;
        }

        public ScaleAlpha(PipelineElement alphaSource)
            : base("ScaleAlpha")
        {
            AlphaSource = alphaSource;
            AlphaRatio = 1f;
        }

        public float AlphaRatio { get; set; }

        public PipelineElement AlphaSource { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            return AlphaOps.Apply(image, AlphaSource, (alpha, value) => (int)(alpha * (long)value / 65535), (int)(Math.Max(0, Math.Min(1, AlphaRatio)) * 65535));
        }
    }

    /// <summary>Sets the alpha channel to a value or to a mask image; an image without alpha gets one.</summary>
    public sealed class SetAlpha : Transform
    {
        public SetAlpha()
            : this(1f)
        {
        }

        public SetAlpha(float alpha)
            : base("SetAlpha")
        {
            Alpha = alpha;
        }

        public SetAlpha(PipelineElement alphaSource)
            : this(alphaSource, false)
        {
        }

        public SetAlpha(PipelineElement alphaSource, bool autoDisposeAlphaSource)
            : base("SetAlpha")
        {
            AlphaSource = alphaSource;
            AutoDisposeAlphaSource = autoDisposeAlphaSource;
            Alpha = 1f;
        }

        public float Alpha { get; set; }

        public PipelineElement AlphaSource { get; set; }

        public bool AutoDisposeAlphaSource { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            return AlphaOps.Apply(image, AlphaSource, (alpha, value) => value, (int)(Math.Max(0, Math.Min(1, Alpha)) * 65535));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && AutoDisposeAlphaSource && AlphaSource != null)
                AlphaSource.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Removes the alpha channel, blending the image over a background colour.</summary>
    public sealed class RemoveAlpha : Transform
    {
        public RemoveAlpha()
            : base("RemoveAlpha")
        {
        }

        public RemoveAlpha(Color backgroundColor)
            : this()
        {
            BackgroundColor = backgroundColor;
        }

        public Color BackgroundColor { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            if (!image.PixelFormat.HasAlpha)
                return new Bitmap(image);
            ColorConverter converter = new ColorConverter(PixelFormat.DiscardAlpha(image.PixelFormat));
            converter.BackgroundColor = BackgroundColor ?? RgbColor.FromRgb(255, 255, 255);
            Bitmap result = converter.Process(image);
            converter.Dispose();
            return result;
        }
    }

    internal static class AlphaOps
    {
        /// <summary>Combines the alpha of each pixel with a value: the mask's lightness where a mask is given, else the constant.</summary>
        public static Bitmap Apply(Bitmap source, PipelineElement maskSource, Func<int, int, int> combine, int constant)
        {
            Bitmap image = TransformHelper.Direct(source);
            PixelFormat format = PixelFormat.AddAlpha(image.PixelFormat);
            Bitmap result = new ColorConverter(format).Process(image);
            if (!ReferenceEquals(image, source))
                image.Dispose();
            Bitmap mask = maskSource == null ? null : maskSource.ProduceOutput();
            try
            {
                PixelAccess access = new PixelAccess(result);
                PixelAccess maskAccess = mask == null ? null : new PixelAccess(mask);
                ushort[] values = new ushort[access.Channels];
                ushort[] maskValues = new ushort[5];
                int alphaIndex = access.AlphaIndex;
                for (int y = 0; y < result.Height; y++)
                    for (int x = 0; x < result.Width; x++)
                    {
                        int value = constant;
                        if (maskAccess != null)
                        {
                            int r, g, b, a;
                            maskAccess.GetRgba(Math.Min(x, mask.Width - 1), Math.Min(y, mask.Height - 1), maskValues, out r, out g, out b, out a);
                            value = (r * 299 + g * 587 + b * 114) / 1000;
                        }
                        access.Get(x, y, values);
                        values[alphaIndex] = (ushort)Math.Max(0, Math.Min(65535, combine(values[alphaIndex], value)));
                        access.Set(x, y, values);
                    }
            }
            finally
            {
                if (mask != null)
                    mask.Dispose();
            }
            return result;
        }
    }

    /// <summary>Draws a top image over the image passing through, at a position, by a combine mode.</summary>
    public sealed class Combiner : Transform
    {
        public Combiner()
            : this(false)
        {
        }

        public Combiner(bool autoDisposeTopImage)
            : base("Combiner")
        {
            AutoDisposeTopImage = autoDisposeTopImage;
            Mode = CombineMode.Alpha;
        }

        public Combiner(CombineMode mode, PipelineElement topImage, bool autoDisposeTopImage)
            : this(autoDisposeTopImage)
        {
            Mode = mode;
            TopImage = topImage;
        }

        public PipelineElement TopImage { get; set; }

        public CombineMode Mode { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public float Opacity { get; set; } = 1f;

        public bool AutoDisposeTopImage { get; set; }

        internal override Bitmap Process(Bitmap source)
        {
            if (TopImage == null)
                throw new InvalidOperationException(ExceptionMessages.PIPEMAP_SOURCE_ABSENT);
            Bitmap top = TopImage.ProduceOutput();
            Bitmap result = new Bitmap(source);
            try
            {
                PixelAccess bottomAccess = new PixelAccess(result);
                PixelAccess topAccess = new PixelAccess(top);
                ushort[] tb = new ushort[5], bb = new ushort[5];
                for (int ty = 0; ty < top.Height; ty++)
                {
                    int y = Y + ty;
                    if (y < 0 || y >= result.Height)
                        continue;
                    for (int tx = 0; tx < top.Width; tx++)
                    {
                        int x = X + tx;
                        if (x < 0 || x >= result.Width)
                            continue;
                        int tr, tg, tbl, ta, r, g, b, a;
                        topAccess.GetRgba(tx, ty, tb, out tr, out tg, out tbl, out ta);
                        ta = (int)(ta * Opacity);
                        bottomAccess.GetRgba(x, y, bb, out r, out g, out b, out a);
                        switch (Mode)
                        {
                            case CombineMode.Copy:
                            case CombineMode.Replace:
                            case CombineMode.Source:
                                r = tr; g = tg; b = tbl; a = ta;
                                break;
                            case CombineMode.Intersect:
                                a = (int)((long)a * ta / 65535);
                                break;
                            case CombineMode.Exclude:
                                a = (int)((long)a * (65535 - ta) / 65535);
                                break;
                            default:
                                int outA = ta + (int)((long)a * (65535 - ta) / 65535);
                                if (outA > 0)
                                {
                                    r = (int)(((long)tr * ta + (long)r * a * (65535 - ta) / 65535) / outA);
                                    g = (int)(((long)tg * ta + (long)g * a * (65535 - ta) / 65535) / outA);
                                    b = (int)(((long)tbl * ta + (long)b * a * (65535 - ta) / 65535) / outA);
                                }
                                a = outA;
                                break;
                        }
                        bottomAccess.SetRgba(x, y, bb, r, g, b, a);
                    }
                }
            }
            finally
            {
                top.Dispose();
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && AutoDisposeTopImage && TopImage != null)
                TopImage.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>Blends a top image onto the image passing through, at a position, by a blend mode.</summary>
    public sealed class Blender : Transform
    {
        public Blender(BlendMode blendMode, PipelineElement topImage)
            : this(blendMode, topImage, false)
        {
        }

        public Blender(BlendMode blendMode, PipelineElement topImage, bool autoDisposeTopImage)
            : base("Blender")
        {
            BlendMode = blendMode;
            TopImage = topImage;
            AutoDisposeTopImage = autoDisposeTopImage;
        }

        public BlendMode BlendMode { get; set; }

        public PipelineElement TopImage { get; set; }

        public bool AutoDisposeTopImage { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>Mixes a top channel value with the bottom one, both 0 to 1.</summary>
        internal double Mix(double top, double bottom)
        {
            switch (BlendMode)
            {
                case BlendMode.Multiply: return top * bottom;
                case BlendMode.Screen: return 1 - (1 - top) * (1 - bottom);
                case BlendMode.Overlay: return bottom < 0.5 ? 2 * top * bottom : 1 - 2 * (1 - top) * (1 - bottom);
                case BlendMode.HardLight: return top < 0.5 ? 2 * top * bottom : 1 - 2 * (1 - top) * (1 - bottom);
                case BlendMode.SoftLight: return top < 0.5 ? bottom - (1 - 2 * top) * bottom * (1 - bottom) : bottom + (2 * top - 1) * (Math.Sqrt(bottom) - bottom);
                case BlendMode.Darken:
                case BlendMode.Darkest: return Math.Min(top, bottom);
                case BlendMode.Lighten: return Math.Max(top, bottom);
                case BlendMode.Difference: return Math.Abs(top - bottom);
                case BlendMode.Exclusion: return top + bottom - 2 * top * bottom;
                case BlendMode.ColorDodge: return top >= 1 ? 1 : Math.Min(1, bottom / (1 - top));
                case BlendMode.ColorBurn: return top <= 0 ? 0 : 1 - Math.Min(1, (1 - bottom) / top);
                case BlendMode.LinearBurn: return Math.Max(0, top + bottom - 1);
                case BlendMode.LinearDodge: return Math.Min(1, top + bottom);
                case BlendMode.LinearLight: return Math.Max(0, Math.Min(1, bottom + 2 * top - 1));
                case BlendMode.Divide: return top <= 0 ? 1 : Math.Min(1, bottom / top);
                case BlendMode.Average: return (top + bottom) / 2;
                default: return top;
            }
        }

        internal override Bitmap Process(Bitmap source)
        {
            if (TopImage == null)
                throw new InvalidOperationException(ExceptionMessages.PIPEMAP_SOURCE_ABSENT);
            Bitmap top = TopImage.ProduceOutput();
            Bitmap result = new Bitmap(source);
            try
            {
                PixelAccess bottomAccess = new PixelAccess(result);
                PixelAccess topAccess = new PixelAccess(top);
                ushort[] tb = new ushort[5], bb = new ushort[5];
                for (int ty = 0; ty < top.Height; ty++)
                {
                    int y = Y + ty;
                    if (y < 0 || y >= result.Height)
                        continue;
                    for (int tx = 0; tx < top.Width; tx++)
                    {
                        int x = X + tx;
                        if (x < 0 || x >= result.Width)
                            continue;
                        int tr, tg, tbl, ta, r, g, b, a;
                        topAccess.GetRgba(tx, ty, tb, out tr, out tg, out tbl, out ta);
                        bottomAccess.GetRgba(x, y, bb, out r, out g, out b, out a);
                        double alpha = ta / 65535.0;
                        Func<int, int, int> blend = (t, o) => (int)Math.Round((Mix(t / 65535.0, o / 65535.0) * alpha + o / 65535.0 * (1 - alpha)) * 65535);
                        int outA = ta + (int)((long)a * (65535 - ta) / 65535);
                        bottomAccess.SetRgba(x, y, bb, blend(tr, r), blend(tg, g), blend(tbl, b), outA);
                    }
                }
            }
            finally
            {
                top.Dispose();
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && AutoDisposeTopImage && TopImage != null)
                TopImage.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>Maps the image's pixels by an affine matrix onto a canvas of the transformed bounds, filled with the background colour.</summary>
    public sealed class MatrixTransform : Transform
    {
        public MatrixTransform()
            : base("MatrixTransform")
        {
            InterpolationMode = InterpolationMode.Medium;
        }

        public Matrix Matrix { get; set; }

        public InterpolationMode InterpolationMode { get; set; }

        public Color BackgroundColor { get; set; }

        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            Matrix matrix = Matrix == null ? new Matrix() : (Matrix)Matrix.Clone();
            PointF[] corners = { new PointF(0, 0), new PointF(image.Width, 0), new PointF(0, image.Height), new PointF(image.Width, image.Height) };
            matrix.TransformPoints(corners);
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (PointF p in corners)
            {
                minX = Math.Min(minX, p.X); minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X); maxY = Math.Max(maxY, p.Y);
            }
            int width = Math.Max(1, (int)Math.Round(maxX - minX));
            int height = Math.Max(1, (int)Math.Round(maxY - minY));
            Bitmap result = TransformHelper.CreateLike(image, width, height, image.PixelFormat);
            if (BackgroundColor != null)
                result.Fill(BackgroundColor);

            // Each destination pixel centre is mapped back through the inverse matrix into the source.
            Matrix inverse = (Matrix)matrix.Clone();
            inverse.Invert();
            float[] e = inverse.Elements;
            bool nearest = InterpolationMode == InterpolationMode.NearestNeighbor;
            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            int channels = from.Channels;
            ushort[] p00 = new ushort[channels], p01 = new ushort[channels], p10 = new ushort[channels], p11 = new ushort[channels], output = new ushort[channels];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    double dx = x + 0.5 + minX, dy = y + 0.5 + minY;
                    double sx = dx * e[0] + dy * e[2] + e[4], sy = dx * e[1] + dy * e[3] + e[5];
                    if (sx < 0 || sy < 0 || sx >= image.Width || sy >= image.Height)
                        continue;
                    if (nearest)
                    {
                        from.Get((int)sx, (int)sy, output);
                    }
                    else
                    {
                        double fx0 = sx - 0.5, fy0 = sy - 0.5;
                        int x0 = Clamp((int)Math.Floor(fx0), image.Width), y0 = Clamp((int)Math.Floor(fy0), image.Height);
                        int x1 = Clamp(x0 + 1, image.Width), y1 = Clamp(y0 + 1, image.Height);
                        double fx = Math.Max(0, Math.Min(1, fx0 - Math.Floor(fx0))), fy = Math.Max(0, Math.Min(1, fy0 - Math.Floor(fy0)));
                        from.Get(x0, y0, p00); from.Get(x1, y0, p01); from.Get(x0, y1, p10); from.Get(x1, y1, p11);
                        for (int c = 0; c < channels; c++)
                        {
                            double top = p00[c] + (p01[c] - p00[c]) * fx;
                            double bottom = p10[c] + (p11[c] - p10[c]) * fx;
                            output[c] = (ushort)Math.Round(top + (bottom - top) * fy);
                        }
                    }
                    to.Set(x, y, output);
                }
            GC.KeepAlive(image);
            if (!ReferenceEquals(image, source))
                image.Dispose();
            return result;
        }

        private static int Clamp(int value, int size)
        {
            return value < 0 ? 0 : value >= size ? size - 1 : value;
        }
    }

    /// <summary>Passes the image on unchanged with its resolution set.</summary>
    public sealed class ResolutionModifier : Transform
    {
        public ResolutionModifier(float dpiX, float dpiY)
            : base("ResolutionModifier")
        {
            DpiX = dpiX;
            DpiY = dpiY;
        }

        public float DpiX { get; set; }

        public float DpiY { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap result = new Bitmap(image);
            result.DpiX = DpiX;
            result.DpiY = DpiY;
            return result;
        }
    }
}
