using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Object whose placed control bounds form a rotated rectangle: the transform scales the
    /// control bounds to the rectangle's size, turns them by its angle and moves them to its center.
    /// </summary>
    public abstract class BaseRectangleVObject : VObject
    {
        protected BaseRectangleVObject()
            : this(0F, 0F, minDimension, minDimension)
        {
        }

        protected BaseRectangleVObject(float left, float top, float width, float height)
        {
            ControlPoints = new PointF[] { new PointF(left, top), new PointF(left + width, top + height) };
        }

        public virtual RotatedRectangleF Rectangle
        {
            get
            {
                System.Drawing.RectangleF cb = ControlBounds;
                Transform t = Transform;
                PointF center = new PointF(cb.X + cb.Width / 2, cb.Y + cb.Height / 2);
                center.Scale(t.ScaleX, t.ScaleY);
                center.Rotate(t.Angle);
                return new RotatedRectangleF(
                    (float)(center.X + t.TranslateX),
                    (float)(center.Y + t.TranslateY),
                    (float)(cb.Width * System.Math.Abs(t.ScaleX)),
                    (float)(cb.Height * System.Math.Abs(t.ScaleY)),
                    (float)t.Angle);
            }
            set
            {
                System.Drawing.RectangleF cb = ControlBounds;
                Transform t = Transform;
                t.ScaleX = cb.Width != 0 ? value.Width / cb.Width : 1;
                t.ScaleY = cb.Height != 0 ? value.Height / cb.Height : 1;
                t.Angle = value.Angle;
                PointF center = new PointF(cb.X + cb.Width / 2, cb.Y + cb.Height / 2);
                center.Scale(t.ScaleX, t.ScaleY);
                center.Rotate(t.Angle);
                t.TranslateX = value.CenterX - center.X;
                t.TranslateY = value.CenterY - center.Y;
                OnChanged();
            }
        }

        /// <summary>
        /// Rotation angle in degrees.
        /// </summary>
        public double Angle
        {
            get { return Rectangle.Angle; }
            set
            {
                RotatedRectangleF r = Rectangle;
                r.Angle = (float)value;
                Rectangle = r;
            }
        }

        /// <summary>
        /// Top-left corner of the unrotated rectangle.
        /// </summary>
        public PointF Location
        {
            get { return Rectangle.Location; }
            set
            {
                RotatedRectangleF r = Rectangle;
                r.Location = value;
                Rectangle = r;
            }
        }

        public float Width
        {
            get { return Rectangle.Width; }
            set
            {
                RotatedRectangleF r = Rectangle;
                r.Width = value;
                Rectangle = r;
            }
        }

        public float Height
        {
            get { return Rectangle.Height; }
            set
            {
                RotatedRectangleF r = Rectangle;
                r.Height = value;
                Rectangle = r;
            }
        }

        /// <summary>
        /// The control bounds as a closed rectangle.
        /// </summary>
        protected internal override GraphicsPath GetOriginalPath()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(GetPointsBounds());
            return path;
        }

        internal override System.Drawing.RectangleF ControlBounds
        {
            get { return GetPointsBounds(); }
        }

        private System.Drawing.RectangleF GetPointsBounds()
        {
            if (ControlPoints.Length == 0)
                return System.Drawing.RectangleF.Empty;

            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointF p in ControlPoints)
            {
                left = System.Math.Min(left, p.X);
                top = System.Math.Min(top, p.Y);
                right = System.Math.Max(right, p.X);
                bottom = System.Math.Max(bottom, p.Y);
            }
            return System.Drawing.RectangleF.FromLTRB(left, top, right, bottom);
        }
    }
}
