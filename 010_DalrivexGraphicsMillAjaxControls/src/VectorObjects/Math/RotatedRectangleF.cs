using System;
using System.Drawing.Drawing2D;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math
{
    /// <summary>
    /// Rectangle given by its center, size and rotation angle in degrees about the center.
    /// </summary>
    [Serializable]
    public class RotatedRectangleF
    {
        public RotatedRectangleF()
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

        public float Angle { get; set; }

        /// <summary>
        /// Top-left corner of the rectangle before rotation; setting it moves the center and keeps
        /// the size.
        /// </summary>
        public PointF Location
        {
            get
            {
                return new PointF(CenterX - Width / 2, CenterY - Height / 2);
            }
            set
            {
                CenterX = value.X + Width / 2;
                CenterY = value.Y + Height / 2;
            }
        }

        /// <summary>
        /// Axis-aligned bounds of the rotated rectangle.
        /// </summary>
        public System.Drawing.RectangleF Bounds
        {
            get
            {
                using (GraphicsPath path = GetPath())
                    return path.GetBounds();
            }
        }

        /// <summary>
        /// Returns a new closed path of the four corners; the caller disposes it.
        /// </summary>
        public GraphicsPath GetPath()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(new System.Drawing.RectangleF(-Width / 2, -Height / 2, Width, Height));
            using (Matrix m = new Matrix())
            {
                m.Rotate(Angle, MatrixOrder.Append);
                m.Translate(CenterX, CenterY, MatrixOrder.Append);
                path.Transform(m);
            }
            return path;
        }

        public RotatedRectangleF Clone()
        {
            return new RotatedRectangleF(CenterX, CenterY, Width, Height, Angle);
        }
    }
}
