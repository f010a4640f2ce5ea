using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrivex.GraphicsMill
{
    /// <summary>The number of pixels of each level, 0 to 255.</summary>
    public sealed class Histogram : IEnumerable
    {
        private readonly int[] _counts;

        public Histogram()
            : this(new int[256])
        {
        }

        public Histogram(int[] counts)
        {
            if (counts == null)
                throw new ArgumentNullException("counts");
            _counts = counts;
        }

        public int Length
        {
            get { return _counts.Length; }
        }

        public int this[int index]
        {
            get { return _counts[index]; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", ExceptionMessages.NEGATIVE_HISTOGRAM_ITEM);
                _counts[index] = value;
            }
        }

        /// <summary>Gets the histogram of a bitmap's luminosity or of the sum of its colour channels.</summary>
        internal static Histogram Of(Bitmap bitmap, HistogramMode mode)
        {
            Histogram histogram = new Histogram();
            PixelAccess access = new PixelAccess(bitmap);
            ushort[] buffer = new ushort[5];
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                {
                    int r, g, b, a;
                    access.GetRgba(x, y, buffer, out r, out g, out b, out a);
                    if (mode == HistogramMode.Sum)
                    {
                        histogram._counts[r >> 8]++;
                        histogram._counts[g >> 8]++;
                        histogram._counts[b >> 8]++;
                    }
                    else
                    {
                        histogram._counts[((r * 299 + g * 587 + b * 114) / 1000) >> 8]++;
                    }
                }
            return histogram;
        }

        /// <summary>Gets the level below which the fraction of the pixels lies.</summary>
        internal int Percentile(double fraction)
        {
            long total = 0;
            foreach (int c in _counts)
                total += c;
            long limit = (long)(total * fraction), sum = 0;
            for (int i = 0; i < _counts.Length; i++)
            {
                sum += _counts[i];
                if (sum > limit)
                    return i;
            }
            return _counts.Length - 1;
        }

        public IEnumerator GetEnumerator()
        {
            return _counts.GetEnumerator();
        }
    }
}

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>A look-up table of 256 output levels, one for each input level.</summary>
    public class Lut : IEnumerable<int>
    {
        private readonly int[] _values = new int[256];

        public Lut()
        {
            for (int i = 0; i < _values.Length; i++)
                _values[i] = i;
        }

        public int Length
        {
            get { return _values.Length; }
        }

        public int this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = Math.Max(0, Math.Min(255, value)); }
        }

        private SortedDictionary<int, int> _points;

        /// <summary>Gets or sets how the table runs between the points set with SetPoint.</summary>
        public LutInterpolationMode InterpolationMode
        {
            get { return _interpolationMode; }
            set { _interpolationMode = value; Interpolate(); }
        }

        private LutInterpolationMode _interpolationMode;

        /// <summary>
        /// Sets a point the table passes through; between points the table runs straight, before
        /// the first and after the last it keeps their output level. A point may lie outside 0 to 255.
        /// </summary>
        public void SetPoint(int input, int output)
        {
            if (_points == null)
                _points = new SortedDictionary<int, int>();
            _points[input] = output;
            Interpolate();
        }

        private void Interpolate()
        {
            if (_points == null || _points.Count == 0)
                return;
            List<KeyValuePair<int, int>> points = new List<KeyValuePair<int, int>>(_points);
            for (int x = 0; x < _values.Length; x++)
            {
                int next = points.FindIndex(p => p.Key >= x);
                double y;
                if (next < 0)
                    y = points[points.Count - 1].Value;
                else if (next == 0 || points[next].Key == x)
                    y = points[next].Value;
                else
                {
                    KeyValuePair<int, int> a = points[next - 1], b = points[next];
                    y = a.Value + (double)(b.Value - a.Value) * (x - a.Key) / (b.Key - a.Key);
                }
                this[x] = (int)Math.Round(y);
            }
        }

        public IEnumerator<int> GetEnumerator()
        {
            return ((IEnumerable<int>)_values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }
    }

    /// <summary>
    /// A transform that maps each colour channel through a level function; alpha is kept. The
    /// function gets the channels of RGB images in red, green, blue order, of other images in
    /// their own order.
    /// </summary>
    public abstract class LevelFunctionTransform : MaskTransform
    {
        protected LevelFunctionTransform(string name)
            : base(name)
        {
        }

        /// <summary>Builds the function for the image, mapping 0..1 to 0..1 for each colour channel.</summary>
        private protected abstract Func<int, double, double> CreateFunction(Bitmap image);

        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            Func<int, double, double> function = CreateFunction(image);
            Bitmap result = new Bitmap(image);
            PixelAccess access = new PixelAccess(result);
            int colourChannels = access.Channels - (access.AlphaIndex >= 0 ? 1 : 0);
            bool subtractive = image.PixelFormat.IsCmyk || image.PixelFormat.IsSpot;
            ushort[][] tables = new ushort[colourChannels][];
            for (int c = 0; c < colourChannels; c++)
            {
                // RGB pixels hold blue, green, red in memory.
                int channel = image.PixelFormat.IsRgb && c < 3 ? 2 - c : c;
                tables[c] = new ushort[65536];
                for (int v = 0; v < 65536; v++)
                {
                    double input = subtractive ? 1 - v / 65535.0 : v / 65535.0;
                    double output = Math.Max(0, Math.Min(1, function(channel, input)));
                    tables[c][v] = (ushort)Math.Round((subtractive ? 1 - output : output) * 65535);
                }
            }
            ushort[] values = new ushort[access.Channels];
            for (int y = 0; y < result.Height; y++)
                for (int x = 0; x < result.Width; x++)
                {
                    access.Get(x, y, values);
                    for (int c = 0; c < colourChannels; c++)
                        values[c] = tables[c][values[c]];
                    access.Set(x, y, values);
                }
            if (!ReferenceEquals(image, source))
                image.Dispose();
            return result;
        }
    }

    /// <summary>Makes an image brighter or darker by an amount from -1 to 1, or by the amount that centres its levels.</summary>
    public sealed class Brightness : LevelFunctionTransform
    {
        public Brightness() : base("Brightness") { }

        public Brightness(float amount) : this() { Amount = amount; }

        public float Amount { get; set; }

        public bool Auto { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            double amount = Amount;
            if (Auto)
                amount = 0.5 - Histogram.Of(image, HistogramMode.Luminosity).Percentile(0.5) / 255.0;
            return (c, v) => v + amount;
        }
    }

    /// <summary>Raises or lowers contrast about the middle level by an amount from -1 to 1.</summary>
    public sealed class Contrast : LevelFunctionTransform
    {
        public Contrast() : base("Contrast") { }

        public Contrast(float amount) : this() { Amount = amount; }

        public float Amount { get; set; }

        public bool Auto { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            double amount = Amount;
            if (Auto)
            {
                Histogram h = Histogram.Of(image, HistogramMode.Luminosity);
                double spread = Math.Max(1, h.Percentile(0.995) - h.Percentile(0.005)) / 255.0;
                amount = 1 - spread;
            }
            double factor = amount >= 0 ? 1 / Math.Max(1e-3, 1 - amount) : 1 + amount;
            return (c, v) => (v - 0.5) * factor + 0.5;
        }
    }

    /// <summary>Brightness and contrast in one step.</summary>
    public sealed class BrightnessContrast : LevelFunctionTransform
    {
        public BrightnessContrast() : base("BrightnessContrast") { }

        public BrightnessContrast(float brightnessAmount, float contrastAmount) : this()
        {
            BrightnessAmount = brightnessAmount;
            ContrastAmount = contrastAmount;
        }

        public float BrightnessAmount { get; set; }

        public float ContrastAmount { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            double amount = ContrastAmount;
            double factor = amount >= 0 ? 1 / Math.Max(1e-3, 1 - amount) : 1 + amount;
            double brightness = BrightnessAmount;
            return (c, v) => (v + brightness - 0.5) * factor + 0.5;
        }
    }

    /// <summary>Multiplies each colour channel and adds a value, from -1 to 1, to it; for RGB images the channels are red, green, blue.</summary>
    public sealed class ChannelBalance : LevelFunctionTransform
    {
        public ChannelBalance() : base("ChannelBalance") { }

        public float[] Addends { get; set; }

        public float[] Multipliers { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            float[] addends = Addends, multipliers = Multipliers;
            return (c, v) => v * (multipliers != null && c < multipliers.Length ? multipliers[c] : 1) + (addends != null && c < addends.Length ? addends[c] : 0);
        }
    }

    /// <summary>Spreads the levels so that each one holds about the same number of pixels.</summary>
    public sealed class HistogramEqualize : LevelFunctionTransform
    {
        private readonly Histogram _histogram;

        public HistogramEqualize() : base("HistogramEqualize") { HistogramMode = HistogramMode.Luminosity; }

        public HistogramEqualize(Histogram histogram) : this() { _histogram = histogram; }

        public HistogramEqualize(HistogramMode histogramMode) : this() { HistogramMode = histogramMode; }

        public HistogramMode HistogramMode { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            Histogram h = _histogram ?? Histogram.Of(image, HistogramMode);
            double[] cumulative = new double[h.Length];
            double total = 0;
            for (int i = 0; i < h.Length; i++)
            {
                total += h[i];
                cumulative[i] = total;
            }
            return (c, v) => total == 0 ? v : cumulative[Math.Min(h.Length - 1, (int)(v * (h.Length - 1)))] / total;
        }
    }

    /// <summary>Maps the input range onto the output range, with a midtone gamma; without levels set, the input range is taken from the image.</summary>
    public sealed class Levels : LevelFunctionTransform
    {
        private readonly bool _manual;

        public Levels() : base("Levels") { Threshold = 0.005f; Shadows = 0; Highlights = 1; Midtones = 1; }

        public Levels(HistogramMode histogramMode) : this() { HistogramMode = histogramMode; }

        public Levels(float minimumLevel, float maximumLevel, float shadows, float midtones, float highlights, HistogramMode histogramMode)
            : this(histogramMode)
        {
            MinimumLevel = minimumLevel;
            MaximumLevel = maximumLevel;
            Shadows = shadows;
            Midtones = midtones;
            Highlights = highlights;
            _manual = true;
        }

        public float MinimumLevel { get; set; }

        public float MaximumLevel { get; set; }

        public float Shadows { get; set; }

        public float Midtones { get; set; }

        public float Highlights { get; set; }

        public float Threshold { get; set; }

        public HistogramMode HistogramMode { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            double min = MinimumLevel, max = MaximumLevel;
            if (!_manual)
            {
                Histogram h = Histogram.Of(image, HistogramMode);
                min = h.Percentile(Threshold) / 255.0;
                max = h.Percentile(1 - Threshold) / 255.0;
            }
            double range = Math.Max(1e-6, max - min), gamma = Midtones <= 0 ? 1 : 1 / Midtones;
            double shadows = Shadows, highlights = Highlights;
            return (c, v) => shadows + Math.Pow(Math.Max(0, Math.Min(1, (v - min) / range)), gamma) * (highlights - shadows);
        }
    }

    /// <summary>Maps each colour channel through a look-up table.</summary>
    public sealed class LutTransform : LevelFunctionTransform
    {
        public LutTransform() : base("LutTransform") { Lut = new Lut(); }

        public LutTransform(Lut lut) : this() { Lut = lut; }

        public Lut Lut { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            Lut lut = Lut;
            return (c, v) => lut[(int)Math.Round(v * 255)] / 255.0;
        }
    }

    /// <summary>Inverts the levels above the threshold.</summary>
    public sealed class Solarize : LevelFunctionTransform
    {
        public Solarize() : base("Solarize") { Threshold = 0.5f; }

        public float Threshold { get; set; }

        private protected override Func<int, double, double> CreateFunction(Bitmap image)
        {
            double threshold = Threshold;
            return (c, v) => v > threshold ? 1 - v : v;
        }
    }
}
