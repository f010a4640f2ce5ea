/*
 * Holds the settings for ValleyText: a brush, a centre point and a bend limited to the closed
 * range 0..1. Each constructor stores its arguments inside a try block and, if a check throws,
 * disposes the base object before the exception leaves. The Bend setter repeats the same range
 * check, so later changes keep the rule.
 */
using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    public class ValleyText : ArtText
    {
        // Methods
        public ValleyText(string text, Font font, Brush color, float x, float y, float bend)
            : base(text, font)
        {
            // flag marks success; on any throw the finally block disposes what the base
            // constructor acquired.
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
                // Negative bends are refused here, unlike in RoundText: -0.2 and 1.1 both throw,
                // while 0 and 1 are accepted.
                if ((bend < 0f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Without a bend argument _bend keeps the float default of 0.
        /// </summary>
        public ValleyText(string text, Font font, Brush color, float x, float y)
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
                // GC.KeepAlive keeps this object reachable up to this point and changes no state.
                GC.KeepAlive(this);
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font, Brush color, PointF center, float bend)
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
                if ((bend < 0f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font, Brush color, PointF center)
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
        public ValleyText(string text, Font font, Brush color)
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
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Overloads without a brush skip the null check and do not assign Brush.
        /// </summary>
        public ValleyText(string text, Font font, float x, float y, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                if ((bend < 0f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                GC.KeepAlive(this);
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font, PointF center, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                if ((bend < 0f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public ValleyText(string text, Font font)
            : base(text, font)
        {
            // Nothing after the base constructor can throw in this overload, so it has no
            // dispose-on-failure block.
            this._bend = 0f;
        }


        // Properties
        public float Bend
        {
            get
            {
                return this._bend;
            }
            set
            {
                // Same closed range 0..1 as the constructors; the field keeps its old value when
                // the check throws.
                if ((value < 0f) || (value > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = value;
            }
        }


        // Fields
        private float _bend;
    }
}
