// Stand-in for the Dalrivex.ZintNetFork package (a fork of the ZintNet barcode library), which is not served: the symbol settings and the encode/measure/draw calls.
using System;
using System.Drawing;
using Dalrivex.ZintNetFork;

namespace ZintNet
{
    /// <summary>
    /// Holds the settings of one symbol; CreateBarcode encodes the content (GS1 DataBar Expanded,
    /// from "[AI]data" element strings), then SymbolSize and DrawBarcode measure and draw it at the
    /// graphics' resolution. A module is ElementXDimension millimetres (0.33 by default) times
    /// Multiplier wide, rounded to whole pixels; the bars are 34 modules high, with the
    /// human-readable text below them when TextVisible is set. Failures are raised as
    /// <see cref="ZintNetDLLException"/> with the cause as inner exception.
    /// </summary>
    public class ZintNetLib : IDisposable
    {
        private const float DefaultXDimension = 0.33f;
        private const int BarHeightModules = 34;
        private const int TextHeightModules = 9;

        private int[] _elements;
        private string _text;

        public EncodingMode EncodingMode { get; set; }

        public float Multiplier { get; set; } = 1;

        public Color BarcodeColor { get; set; } = Color.Black;

        public Color BarcodeTextColor { get; set; } = Color.Black;

        public bool TextVisible { get; set; } = true;

        public TextAlignment TextAlignment { get; set; }

        public TextPosition TextPosition { get; set; }

        public float ElementXDimension { get; set; }

        /// <summary>
        /// Accepted for the stacked form of DataBar Expanded; this build draws a single row.
        /// </summary>
        public int DatabarExpandedSegments { get; set; }

        public void CreateBarcode(Symbology symbology, string content)
        {
            _elements = null;
            if (string.IsNullOrEmpty(content))
                throw new ZintNetDLLException("No data to encode.", new ArgumentException("The content is empty.", nameof(content)));

            try
            {
                _elements = DatabarExpandedEncoder.Encode(content);
                _text = DatabarExpandedEncoder.GetText(content);
            }
            catch (ArgumentException e)
            {
                throw new ZintNetDLLException("Unable to encode the symbol.", e);
            }
        }

        public Size SymbolSize(Graphics graphics)
        {
            EnsureEncoded();
            var module = GetModuleWidth(graphics);
            var modules = 0;
            foreach (var element in _elements)
                modules += element;

            var height = BarHeightModules + (TextVisible ? TextHeightModules : 0);
            return new Size((int)Math.Ceiling(modules * module), (int)Math.Ceiling(height * module));
        }

        public void DrawBarcode(Graphics graphics, Point location)
        {
            EnsureEncoded();
            var module = GetModuleWidth(graphics);
            var barsTop = location.Y + (TextVisible && TextPosition == TextPosition.Above ? TextHeightModules * module : 0);

            using (var brush = new SolidBrush(BarcodeColor))
            {
                float x = location.X;
                for (int i = 0; i < _elements.Length; i++)
                {
                    var width = _elements[i] * module;
                    // Edges are rounded to whole pixels one by one, so rounding errors do not add
                    // up along the symbol.
                    if (i % 2 == 1)
                        graphics.FillRectangle(brush, (float)Math.Round(x), barsTop, (float)(Math.Round(x + width) - Math.Round(x)), BarHeightModules * module);
                    x += width;
                }
            }

            if (TextVisible)
            {
                DrawText(graphics, location, module);
            }
        }

        public void Dispose()
        {
            _elements = null;
        }

        private void DrawText(Graphics graphics, Point location, float module)
        {
            var symbolWidth = SymbolSize(graphics).Width;
            var top = TextPosition == TextPosition.Above ? location.Y : location.Y + BarHeightModules * module;
            using (var font = new Font(FontFamily.GenericSansSerif, TextHeightModules * module * 0.7f, GraphicsUnit.Pixel))
            using (var brush = new SolidBrush(BarcodeTextColor))
            using (var format = new StringFormat())
            {
                format.Alignment = TextAlignment == TextAlignment.Left ? StringAlignment.Near
                    : TextAlignment == TextAlignment.Right ? StringAlignment.Far : StringAlignment.Center;
                graphics.DrawString(_text, font, brush, new RectangleF(location.X, top, symbolWidth, TextHeightModules * module), format);
            }
        }

        private float GetModuleWidth(Graphics graphics)
        {
            var xDimension = ElementXDimension > 0 ? ElementXDimension : DefaultXDimension;
            // A module is a whole number of pixels, as in the library's raster output, so every
            // bar and space keeps its exact proportion.
            return (float)Math.Max(1, Math.Round(xDimension / 25.4f * graphics.DpiX * Multiplier));
        }

        private void EnsureEncoded()
        {
            if (_elements == null)
                throw new ZintNetDLLException("No symbol has been created.");
        }
    }
}
