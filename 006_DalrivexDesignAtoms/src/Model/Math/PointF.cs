using System;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// A mutable point of the design model. Scale, Translate, RotateAt and Transform change the
    /// point in place and return it, so calls can be chained.
    /// </summary>
    public class PointF
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public PointF(System.Drawing.PointF point)
            : this(point.X, point.Y)
        {
        }

        public PointF(PointF point)
            : this(point.X, point.Y)
        {
        }

        public float X { get; set; }

        public float Y { get; set; }

        public System.Drawing.PointF ToPointF()
        {
            return new System.Drawing.PointF(X, Y);
        }

        public PointF Clone()
        {
            return new PointF(X, Y);
        }

        /// <summary>
        /// Scales both coordinates about the origin.
        /// </summary>
        public PointF Scale(double scaleX, double scaleY)
        {
            X = (float)(X * scaleX);
            Y = (float)(Y * scaleY);
            return this;
        }

        public PointF Translate(double dx, double dy)
        {
            X = (float)(X + dx);
            Y = (float)(Y + dy);
            return this;
        }

        /// <summary>
        /// Rotates the point about the origin by the angle in degrees (clockwise in the y-down
        /// coordinates of the canvas).
        /// </summary>
        public PointF Rotate(double angle)
        {
            return RotateAt(angle, new PointF(0, 0));
        }

        /// <summary>
        /// Rotates the point about the center by the angle in degrees.
        /// </summary>
        public PointF RotateAt(double angle, PointF center)
        {
            if (Utils.EqualsOfFloatNumbers(angle % 360, 0))
                return this;

            var radians = Utils.ConvertDegreeToRadian(angle);
            var cos = System.Math.Cos(radians);
            var sin = System.Math.Sin(radians);
            var dx = X - center.X;
            var dy = Y - center.Y;
            X = (float)(center.X + dx * cos - dy * sin);
            Y = (float)(center.Y + dx * sin + dy * cos);
            return this;
        }

        /// <summary>
        /// Applies a model transform: scale about the center, rotation about the center, then the
        /// translation.
        /// </summary>
        public PointF Transform(Transform transform, PointF center)
        {
            if (transform == null)
                return this;

            X = (float)(center.X + (X - center.X) * transform.ScaleX);
            Y = (float)(center.Y + (Y - center.Y) * transform.ScaleY);
            RotateAt(transform.Angle, center);
            return Translate(transform.TranslateX, transform.TranslateY);
        }

        public static PointF operator -(PointF a, PointF b)
        {
            return new PointF(a.X - b.X, a.Y - b.Y);
        }

        protected bool Equals(PointF other)
        {
            return Utils.EqualsOfFloatNumbers(X, other.X) && Utils.EqualsOfFloatNumbers(Y, other.Y);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PointF)obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", X, Y);
        }
    }
}
