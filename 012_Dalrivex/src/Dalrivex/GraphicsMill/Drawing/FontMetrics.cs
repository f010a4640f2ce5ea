/*
 * Holds five float metrics for one font, size and style: height, ascender, descender, underline
 * position and underline thickness. The internal constructor sets them once, and read-only
 * properties expose them. Nothing in this class computes or changes the values.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Provides font metrics for the given font, size and style.
    /// </summary>
    public class FontMetrics
    {
        #region Fields

        private float _height;
        private float _ascender;
        private float _descender;

        private float _underlinePosition;
        private float _underlineThickness;
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Only code in this assembly can create instances, so every value comes from there and
        /// never changes afterwards.
        /// </summary>
        internal FontMetrics(
            float height,
            float ascender,
            float descender,
            float underlinePosition,
            float underlineThickness)
        {
            _height = height;
            _ascender = ascender;
            _descender = descender;

            _underlinePosition = underlinePosition;
            _underlineThickness = underlineThickness;
        }

        #endregion

        #region Public properties
        
        public float Height { get { return _height; } }
        
        public float Ascender { get { return _ascender; } }
        
        public float Descender { get { return _descender; } }

        public float UnderlinePosition { get { return _underlinePosition; } }
        
        public float UnderlineThickness { get { return _underlineThickness; } }
        
        #endregion
    }
}
