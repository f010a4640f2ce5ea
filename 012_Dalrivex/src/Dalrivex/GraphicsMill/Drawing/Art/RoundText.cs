using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    /// <summary>
    /// Artistic text whose characters follow an arc around Center. Bend must lie in [-1, 1].
    /// Constructors that take no bend leave it at the field default of 0.
    /// </summary>
    public class RoundText : ArtText
    {
        // Methods
        public RoundText(string text, Font font, Brush color, float x, float y, float bend)
            : base(text, font)
        {
            // Stays false until every step below succeeds. If any argument check throws, the
            // finally block disposes the base so a half-built object holds no resources.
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
                // The range check runs after Brush and Center are assigned. A rejected bend still
                // reaches the finally block and disposes the base.
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                // Stretch always starts off. Callers turn it on through the Stretch property.
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color, float x, float y)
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
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color, PointF center, float bend)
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
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color, PointF center)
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
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color)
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
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, float x, float y, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, PointF center, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font)
            : base(text, font)
        {
            // This is the only RoundText constructor that sets bend explicitly. Nothing in it can
            // throw, so the flag and finally block never trigger disposal here.
            this._bend = 0f;
            bool flag = false;
            try
            {
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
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
                // Same [-1, 1] range the bend-taking constructors enforce. Values such as 1.5 or
                // -2 throw, and the stored bend keeps its previous value.
                if ((value < -1f) || (value > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = value;
            }
        }

        public bool Stretch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._stretch;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._stretch = value;
            }
        }


        // Fields
        private float _bend;
        /// <summary>
        /// Marshalled as a single byte through the Stretch accessors, so native callers see 0 or 1.
        /// </summary>
        private bool _stretch;
    }
}
