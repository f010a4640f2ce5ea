using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents font used to calculate dimensions of rendered text.
    /// </summary>
    public sealed class Font : IDisposable
    {
        private string _family;
        private string _style;
        private string _postscriptName;
        private float _size;
        private FontMetrics _metrics;
        private float _dpiX;
        private float _dpiY;
        private FontRegistry _fontRegistry;
        /// <summary>
        /// Readonly only fixes the list references. Both lists start empty, and their contents can
        /// still change.
        /// </summary>
        private readonly List<char> _characters;
        private readonly List<OpenTypeFeatureTag> _openTypeFeatures;

        /// <summary>
        /// No argument is checked; size, resolutions and registry are stored as given.
        /// </summary>
        internal Font(string family, string style, string postscriptName, float size, float dpiX, float dpiY, FontRegistry fontRegistry)
        {
            this._family = family;
            this._style = style;
            this._postscriptName = postscriptName;
            this._size = size;
            this._dpiX = dpiX;
            this._dpiY = dpiY;
            this._fontRegistry = fontRegistry;
            this._characters = new List<char>();
            this._openTypeFeatures = new List<OpenTypeFeatureTag>();
        }

        /// <summary>
        /// Initializes a font of the family (or PostScript name) and the size in points, at 72 dpi,
        /// found among the installed fonts.
        /// </summary>
        public Font(string name, float size)
            : this(name, "Regular", name, size, 72f, 72f, null)
        {
        }

        /// <summary>
        /// Gets or sets whether the text is drawn bold.
        /// </summary>
        public bool Bold { get; set; }

        /// <summary>
        /// Gets or sets whether the text is drawn italic.
        /// </summary>
        public bool Italic { get; set; }

        /// <summary>
        /// Gets or sets whether the text is drawn underlined.
        /// </summary>
        public bool Underline { get; set; }

        /// <summary>
        /// Gets specified font family.
        /// </summary>
        public string Family
        {
            get
            {
                return this._family;
            }
        }

        /// <summary>
        /// Gets specified font style.
        /// </summary>
        public string Style
        {
            get
            {
                return this._style;
            }
        }

        /// <summary>
        /// Gets specified font PostScript name.
        /// </summary>
        public string PostscriptName
        {
            get
            {
                return this._postscriptName;
            }
        }

        /// <summary>
        /// Gets specified font size.
        /// </summary>
        public float Size
        {
            get
            {
                return this._size;
            }
        }

        /// <summary>
        /// Gets causing number of dots per inch along display x axis.
        /// </summary>
        public float DpiX
        {
            get
            {
                return this._dpiX;
            }
        }

        /// <summary>
        /// Gets causing number of dots per inch along display y axis.
        /// </summary>
        public float DpiY
        {
            get
            {
                return this._dpiY;
            }
        }

        /// <summary>
        /// Gets font registry used to find font by family, style and PostScript name.
        /// </summary>
        public FontRegistry FontRegistry
        {
            get
            {
                return this._fontRegistry;
            }
        }

        /// <summary>
        /// Measures rendered dimensions of string.
        /// </summary>
        /// <param name="value">Text to be measured.</param>
        /// <returns>String dimensions.</returns>
        public StringMeasure MeasureString(string value)
        {
            // Only null is rejected; an empty string is still measured.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string text = value;
            PlainText renderedText = new PlainText(text, this);
            // The resolutions fixed at construction are used, so the same text measures
            // differently for fonts made with different DPI values.
            RectangleF blackBox = renderedText.GetBlackBox(this._fontRegistry, this._dpiX, this._dpiY);
            StringMeasure measure = new StringMeasure();
            // The box edges are negated: with Top -12 and Bottom 4, Ascender is 12 and Descender
            // is -4. Width and Height come from the box unchanged, so Height is 16.
            measure.Ascender = -blackBox.Top;
            measure.Descender = -blackBox.Bottom;
            measure.Width = blackBox.Width;
            measure.Height = blackBox.Height;
            // Keeps this font reachable until the measurement is done.
            GC.KeepAlive(this);
            return measure;
        }

        /// <summary>
        /// Gets the x coordinates where each character of the text starts, and after them where the
        /// text ends, when the text starts at x.
        /// </summary>
        public float[] GetCharacterPositions(string value, int x)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            float[] positions = new float[value.Length + 1];
            using (System.Drawing.Font gdiFont = CreateGdiFont())
            using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics measurer = System.Drawing.Graphics.FromImage(surface))
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                for (int i = 0; i <= value.Length; i++)
                {
                    positions[i] = x + (i == 0 ? 0f : measurer.MeasureString(value.Substring(0, i), gdiFont, PointF.Empty, format).Width);
                }
            }

            return positions;
        }

        /// <summary>
        /// Gets the size in pixels of the box the text takes in one line: its advance width and the
        /// line height of the font.
        /// </summary>
        internal Size MeasureBox(string value)
        {
            using (System.Drawing.Font gdiFont = CreateGdiFont())
            using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics measurer = System.Drawing.Graphics.FromImage(surface))
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                SizeF size = measurer.MeasureString(value ?? string.Empty, gdiFont, PointF.Empty, format);
                return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(gdiFont.GetHeight(measurer)));
            }
        }

        /// <summary>
        /// Creates the System.Drawing font of the family, size in pixels at the vertical resolution
        /// and the style of the PostScript name with the bold, italic and underline settings.
        /// </summary>
        private System.Drawing.Font CreateGdiFont()
        {
            System.Drawing.FontStyle style = Text.ResolveStyle(_postscriptName);
            if (Bold)
                style |= System.Drawing.FontStyle.Bold;
            if (Italic)
                style |= System.Drawing.FontStyle.Italic;
            if (Underline)
                style |= System.Drawing.FontStyle.Underline;
            return new System.Drawing.Font(Text.ResolveFamily(_postscriptName), Math.Max(1f, _size * _dpiY / 72f), style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Releases the font; it holds no resources beyond its managed settings.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
