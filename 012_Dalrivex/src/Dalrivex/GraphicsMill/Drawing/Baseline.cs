/*
 * Holds a fixed description of one text baseline: its origin point, its length, the largest
 * ascender and descender along it, and its filled length. The internal constructor sets every
 * value once, and read-only properties expose them, so an instance cannot change after it is
 * built.
 */
using System.Drawing;

namespace Dalrivex.GraphicsMill.Drawing {
    /// <summary>
    /// Describes a text baseline: its origin, length, extreme ascender and descender and filled length.
    /// </summary>
    internal class Baseline {
        private PointF _origin;
        private float _length;
        private float _maxAscender;
        private float _maxDescender;
        private float _fillLength;

        /// <summary>
        /// Stores the arguments exactly as given, with no range checks, so a negative extent or a
        /// fill length longer than the length passes through unchanged.
        /// </summary>
        internal Baseline(PointF origin, float length, float maxAscender, float maxDescender, float fillLength) {
            _origin = origin;
            _length = length;
            _maxAscender = maxAscender;
            _maxDescender = maxDescender;
            _fillLength = fillLength;
        }

        public PointF Origin {
            get { return _origin; }
        }

        public float Length {
            get { return _length; }
        }

        public float MaxAscender {
            get { return _maxAscender; }
        }

        public float MaxDescender {
            get { return _maxDescender; }
        }

        public float FillLength {
            get { return _fillLength; }
        }
    }
}
