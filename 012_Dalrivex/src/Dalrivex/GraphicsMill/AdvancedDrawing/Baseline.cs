/*
 * Holds the measurements of one text baseline as a fixed value. The internal constructor copies
 * the origin point, length, maximum ascender, maximum descender and fill length into private
 * fields. Each property only returns its field, so nothing changes after construction.
 */
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    internal class Baseline
    {
        private PointF _origin;
        private float _length;
        private float _maxAscender;
        private float _maxDescender;
        private float _fillLength;

        /// <summary>
        /// Stores every argument exactly as given, with no range, sign or ordering checks between
        /// the values.
        /// </summary>
        internal Baseline(PointF origin, float length, float maxAscender, float maxDescender, float fillLength)
        {
            _origin = origin;
            _length = length;
            _maxAscender = maxAscender;
            _maxDescender = maxDescender;
            _fillLength = fillLength;
        }

        public PointF Origin
        {
            get { return _origin; }
        }

        public float Length
        {
            get { return _length; }
        }
        
        public float MaxAscender
        {
            get { return _maxAscender; }
        }

        public float MaxDescender
        {
            get { return _maxDescender; }
        }

        public float FillLength
        {
            get { return _fillLength; }
        }
    }
}
