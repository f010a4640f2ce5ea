using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents font used to calculate dimensions of rendered text.
    /// </summary>
    public sealed class Font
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
    }
}
