using System;
using System.Drawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill
{
    /// <summary>Applies geometric transforms to a bitmap in place.</summary>
    public sealed class TransformsProvider
    {
        private readonly Bitmap _bitmap;

        internal TransformsProvider(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        private void Apply(Transform transform)
        {
            _bitmap.ApplyTransform(transform);
            transform.Dispose();
        }

        public void Resize(int width, int height)
        {
            Apply(new Resize(width, height));
        }

        public void Resize(int width, int height, ResizeInterpolationMode interpolationMode)
        {
            Apply(new Resize(width, height, interpolationMode));
        }

        public void Resize(int width, int height, ResizeInterpolationMode interpolationMode, ResizeMode resizeMode)
        {
            Apply(new Resize(width, height, interpolationMode, resizeMode));
        }

        public void Flip(FlipType type)
        {
            Apply(new Flip(type));
        }

        public void Crop(int x, int y, int width, int height)
        {
            Apply(new Crop(x, y, width, height));
        }

        public void Crop(Rectangle rectangle)
        {
            Apply(new Crop(rectangle));
        }

        public void Rotate(float angle)
        {
            Apply(new Rotate(angle));
        }

        public void Rotate(float angle, Color backgroundColor, InterpolationMode interpolationMode)
        {
            Apply(new Rotate(angle, backgroundColor, interpolationMode));
        }
    }

    /// <summary>Converts the pixel format and colour profile of a bitmap in place.</summary>
    public sealed class ColorManagementProvider
    {
        private readonly Bitmap _bitmap;

        internal ColorManagementProvider(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        internal ColorManagementProvider(Bitmap bitmap, ColorManagementProvider source)
            : this(bitmap)
        {
            if (source != null)
            {
                DestinationProfile = source.DestinationProfile;
                ColorManagementEngine = source.ColorManagementEngine;
                TransformationIntent = source.TransformationIntent;
            }
        }

        public ColorProfile DestinationProfile { get; set; }

        public ColorManagementEngine ColorManagementEngine { get; set; }

        public ColorTransformationIntent TransformationIntent { get; set; }

        /// <summary>Converts the bitmap to the pixel format.</summary>
        public void Convert(PixelFormat pixelFormat)
        {
            Transforms.ColorConverter converter = new Transforms.ColorConverter(pixelFormat);
            converter.DestinationProfile = DestinationProfile;
            converter.ColorManagementEngine = ColorManagementEngine;
            converter.TransformationIntent = TransformationIntent;
            _bitmap.ApplyTransform(converter);
            converter.Dispose();
        }

        /// <summary>Converts the bitmap to the pixel format with the palette.</summary>
        public void Convert(PixelFormat pixelFormat, ColorPalette palette)
        {
            Transforms.ColorConverter converter = new Transforms.ColorConverter(pixelFormat);
            converter.Palette = palette;
            _bitmap.ApplyTransform(converter);
            converter.Dispose();
        }
    }

    /// <summary>Works on the channels of a bitmap.</summary>
    public sealed class ChannelsProvider
    {
        private readonly Bitmap _bitmap;

        internal ChannelsProvider(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>Gets the number of channels.</summary>
        public int Count
        {
            get { return _bitmap.PixelFormat.Channels; }
        }

        /// <summary>Gets the index of the alpha channel, or -1 when there is none.</summary>
        public int AlphaIndex
        {
            get { return _bitmap.PixelFormat.HasAlpha ? _bitmap.PixelFormat.Channels - 1 : -1; }
        }

        /// <summary>Gets a channel as a grayscale bitmap.</summary>
        public Bitmap this[int index]
        {
            get
            {
                if (_bitmap.PixelFormat.IsIndexed || index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index", ExceptionMessages.CHANNEL_INDEX_OUT_OF_RANGE);
                PixelFormat format = _bitmap.PixelFormat.IsExtended ? PixelFormat.Format16bppGrayscale : PixelFormat.Format8bppGrayscale;
                Bitmap result = TransformHelper.CreateLike(_bitmap, _bitmap.Width, _bitmap.Height, format);
                PixelAccess from = new PixelAccess(_bitmap);
                PixelAccess to = new PixelAccess(result);
                ushort[] values = new ushort[from.Channels];
                ushort[] one = new ushort[1];
                for (int y = 0; y < _bitmap.Height; y++)
                    for (int x = 0; x < _bitmap.Width; x++)
                    {
                        from.Get(x, y, values);
                        one[0] = values[index];
                        to.Set(x, y, one);
                    }
                return result;
            }
        }

        public void ScaleAlpha(float alphaRatio)
        {
            ScaleAlpha transform = new ScaleAlpha(alphaRatio);
            _bitmap.ApplyTransform(transform);
            transform.Dispose();
        }

        public void SetAlpha(float alpha)
        {
            SetAlpha transform = new SetAlpha(alpha);
            _bitmap.ApplyTransform(transform);
            transform.Dispose();
        }

        public void SetAlpha(Bitmap alpha)
        {
            SetAlpha transform = new SetAlpha(alpha);
            _bitmap.ApplyTransform(transform);
            transform.Dispose();
        }

        public void RemoveAlpha(Color backgroundColor)
        {
            RemoveAlpha transform = new RemoveAlpha(backgroundColor);
            _bitmap.ApplyTransform(transform);
            transform.Dispose();
        }
    }

    /// <summary>Statistics of the pixels of a bitmap.</summary>
    public sealed class BitmapStatisticsProvider
    {
        private readonly Bitmap _bitmap;

        internal BitmapStatisticsProvider(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>Gets the number of pixels of each lightness from 0 to 255.</summary>
        public int[] GetLuminosityHistogram()
        {
            int[] histogram = new int[256];
            PixelAccess access = new PixelAccess(_bitmap);
            ushort[] buffer = new ushort[5];
            for (int y = 0; y < _bitmap.Height; y++)
                for (int x = 0; x < _bitmap.Width; x++)
                {
                    int r, g, b, a;
                    access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    histogram[((r * 299 + g * 587 + b * 114) / 1000) >> 8]++;
                }
            return histogram;
        }

        /// <summary>Gets, for each level from 0 to 255, the number of red, green and blue samples of that level together.</summary>
        public int[] GetSumHistogram()
        {
            int[] histogram = new int[256];
            PixelAccess access = new PixelAccess(_bitmap);
            ushort[] buffer = new ushort[5];
            for (int y = 0; y < _bitmap.Height; y++)
                for (int x = 0; x < _bitmap.Width; x++)
                {
                    int r, g, b, a;
                    access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    histogram[r >> 8]++;
                    histogram[g >> 8]++;
                    histogram[b >> 8]++;
                }
            return histogram;
        }
    }
}
