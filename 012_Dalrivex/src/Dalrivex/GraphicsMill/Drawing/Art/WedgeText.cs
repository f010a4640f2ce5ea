/*
 * Holds the settings for WedgeText: a brush, a centre, one scale each for the left and right side,
 * and a tilt. The full constructors route the three numbers through the validating properties, so
 * a bad value throws and the finally block disposes the base object. The shorter constructors
 * write 1 straight into both scale fields, which the range allows. Tilt must lie within ±MaxSkrew
 * and each scale within 0..MaxScale, both 50.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    public class WedgeText : ArtText
    {
        // Methods
        public WedgeText(string text, Font font, Brush color, float x, float y, float leftScale, float rightScale, float tilt)
            : base(text, font)
        {
            // flag is set only after all assignments, so a throw from any property setter below
            // leaves it false and triggers disposal.
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                // Assigning through the properties, not the fields, applies the range checks:
                // LeftScale 60 or RightScale -1 throws ArgumentOutOfRangeException.
                this.LeftScale = leftScale;
                this.RightScale = rightScale;
                // Tilt is set last, so an out-of-range tilt such as 51 is reported only after both
                // scales have passed.
                this.Tilt = tilt;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font, Brush color, PointF center, float leftScale, float rightScale, float tilt)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this.Center = center;
                this.LeftScale = leftScale;
                this.RightScale = rightScale;
                this.Tilt = tilt;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Without scale and tilt arguments both scales become 1, and _tilt keeps the float default
        /// of 0.
        /// </summary>
        public WedgeText(string text, Font font, Brush color, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                // Writing the fields directly skips the setters' checks, which the value 1 would
                // pass anyway.
                this._leftScale = 1f;
                this._rightScale = 1f;
                // GC.KeepAlive keeps this object reachable up to this point and changes no state.
                GC.KeepAlive(this);
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font, Brush color, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this.Center = center;
                this._leftScale = 1f;
                this._rightScale = 1f;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Center is not assigned by this overload.
        /// </summary>
        public WedgeText(string text, Font font, Brush color)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this._leftScale = 1f;
                this._rightScale = 1f;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Same as the first full overload but without a brush: there is no null check and Brush is
        /// not assigned.
        /// </summary>
        public WedgeText(string text, Font font, float x, float y, float leftScale, float rightScale, float tilt)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                this.LeftScale = leftScale;
                this.RightScale = rightScale;
                this.Tilt = tilt;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font, PointF center, float leftScale, float rightScale, float tilt)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                this.LeftScale = leftScale;
                this.RightScale = rightScale;
                this.Tilt = tilt;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                this._leftScale = 1f;
                this._rightScale = 1f;
                GC.KeepAlive(this);
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                this._leftScale = 1f;
                this._rightScale = 1f;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public WedgeText(string text, Font font)
            : base(text, font)
        {
            // Defaults of no tilt and scale 1 on both sides are set in this two-argument
            // constructor.
            this._tilt = 0f;
            this._leftScale = 1f;
            this._rightScale = 1f;
        }


        // Properties
        public float Tilt
        {
            get
            {
                return this._tilt;
            }
            set
            {
                // Closed range: -50 and 50 are allowed, while 50.01 throws and leaves the field
                // unchanged.
                if ((value < -MaxSkrew) || (value > MaxSkrew))
                {
                    throw new ArgumentOutOfRangeException("Tilt");
                }
                this._tilt = value;
            }
        }

        public float LeftScale
        {
            get
            {
                return this._leftScale;
            }
            set
            {
                // Zero is allowed, so one side can be scaled down to nothing; the upper bound is
                // MaxScale, 50.
                if ((value < 0f) || (value > MaxScale))
                {
                    throw new ArgumentOutOfRangeException("LeftScale");
                }
                this._leftScale = value;
            }
        }

        public float RightScale
        {
            get
            {
                return this._rightScale;
            }
            set
            {
                // Same 0..MaxScale rule as LeftScale, checked on its own, so the two sides may
                // differ freely.
                if ((value < 0f) || (value > MaxScale))
                {
                    throw new ArgumentOutOfRangeException("RightScale");
                }
                this._rightScale = value;
            }
        }


        // Fields
        private float _tilt;
        private float _leftScale;
        private float _rightScale;
        /// <summary>
        /// MaxScale and MaxSkrew are static, shared by every WedgeText, and read by the setters on
        /// each call.
        /// </summary>
        private static float MaxScale = 50f;
        private static float MaxSkrew = 50f;
    }
}
