using System;
using System.Drawing;
using System.Globalization;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// A rectangle turned by Angle degrees about its center. Width, Height and Location describe
    /// the rectangle before rotation; Bounds is the axis-aligned box around the rotated one.
    /// </summary>
    public class RotatedRectangleF
    {
        public RotatedRectangleF()
        {
        }

        public RotatedRectangleF(RotatedRectangleF rectangle)
            : this(rectangle.CenterX, rectangle.CenterY, rectangle.Width, rectangle.Height, rectangle.Angle)
        {
        }

        public RotatedRectangleF(RectangleF rectangle, float angle)
            : this(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2, rectangle.Width, rectangle.Height, angle)
        {
        }

        public RotatedRectangleF(float centerX, float centerY, float width, float height, float angle)
        {
            CenterX = centerX;
            CenterY = centerY;
            Width = width;
            Height = height;
            Angle = angle;
        }

        public float CenterX { get; set; }

        public float CenterY { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// Rotation in degrees about the center.
        /// </summary>
        public float Angle { get; set; }

        public PointF Center
        {
            get => new PointF(CenterX, CenterY);
            set
            {
                CenterX = value.X;
                CenterY = value.Y;
            }
        }

        /// <summary>
        /// The top-left corner of the rectangle before rotation.
        /// </summary>
        public PointF Location
        {
            get => new PointF(CenterX - Width / 2, CenterY - Height / 2);
            set
            {
                CenterX = value.X + Width / 2;
                CenterY = value.Y + Height / 2;
            }
        }

        public bool IsEmpty => Width <= 0 || Height <= 0;

        /// <summary>
        /// The rectangle before rotation.
        /// </summary>
        public RectangleF ToRectangleF()
        {
            return new RectangleF(CenterX - Width / 2, CenterY - Height / 2, Width, Height);
        }

        /// <summary>
        /// The four corners after rotation, clockwise from the top-left one.
        /// </summary>
        private PointF[] GetCorners()
        {
            var r = ToRectangleF();
            var center = Center;
            var corners = new[]
            {
                new PointF(r.Left, r.Top), new PointF(r.Right, r.Top),
                new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom)
            };
            foreach (var corner in corners)
                corner.RotateAt(Angle, center);
            return corners;
        }

        /// <summary>
        /// The smallest axis-aligned rectangle holding the rotated rectangle.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                var corners = GetCorners();
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (var c in corners)
                {
                    minX = System.Math.Min(minX, c.X);
                    minY = System.Math.Min(minY, c.Y);
                    maxX = System.Math.Max(maxX, c.X);
                    maxY = System.Math.Max(maxY, c.Y);
                }
                return RectangleF.FromLTRB(minX, minY, maxX, maxY);
            }
        }

        /// <summary>
        /// Turns the rectangle by the angle about the point: the center moves around the point and
        /// the angle grows by the same amount.
        /// </summary>
        public void RotateAt(double angle, PointF point)
        {
            var center = Center.RotateAt(angle, point);
            CenterX = center.X;
            CenterY = center.Y;
            Angle = (float)(Angle + angle);
        }

        /// <summary>
        /// Scales the rectangle about the origin: its center and its size.
        /// </summary>
        public void Scale(double scaleX, double scaleY)
        {
            CenterX = (float)(CenterX * scaleX);
            CenterY = (float)(CenterY * scaleY);
            Width = (float)(Width * scaleX);
            Height = (float)(Height * scaleY);
        }

        public void Translate(double dx, double dy)
        {
            CenterX = (float)(CenterX + dx);
            CenterY = (float)(CenterY + dy);
        }

        /// <summary>
        /// Applies the transform about the point: the size is scaled, the center is scaled and
        /// rotated about the point and then translated, and the angle grows by the transform's.
        /// </summary>
        public void Transform(Transform transform, PointF point)
        {
            var center = Center.Transform(transform, point);
            CenterX = center.X;
            CenterY = center.Y;
            Width = (float)(Width * System.Math.Abs(transform.ScaleX));
            Height = (float)(Height * System.Math.Abs(transform.ScaleY));
            Angle = (float)(Angle + transform.Angle);
        }

        /// <summary>
        /// Applies the transform about the rectangle's own center.
        /// </summary>
        public void Transform(Transform transform)
        {
            Transform(transform, Center);
        }

        public RotatedRectangleF Clone()
        {
            return new RotatedRectangleF(this);
        }

        public static bool AreEqual(RotatedRectangleF a, RotatedRectangleF b, double tolerance = Utils.DefaultTolerance)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            return Utils.EqualsOfFloatNumbers(a.CenterX, b.CenterX, tolerance) && Utils.EqualsOfFloatNumbers(a.CenterY, b.CenterY, tolerance)
                && Utils.EqualsOfFloatNumbers(a.Width, b.Width, tolerance) && Utils.EqualsOfFloatNumbers(a.Height, b.Height, tolerance)
                && Utils.EqualsOfFloatNumbers(a.Angle, b.Angle, tolerance);
        }

        /// <summary>
        /// The unrotated rectangle holding the bounds of both.
        /// </summary>
        public static RotatedRectangleF Union(RotatedRectangleF a, RotatedRectangleF b)
        {
            return new RotatedRectangleF(RectangleF.Union(a.Bounds, b.Bounds), 0);
        }

        public override bool Equals(object obj)
        {
            return obj is RotatedRectangleF other && AreEqual(this, other);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "center ({0}, {1}), size {2} x {3}, angle {4}",
                CenterX, CenterY, Width, Height, Angle);
        }
    }
}
