using System;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math
{
    /// <summary>
    /// Mutable point in points (1/72 inch); a class, so the elements of a control point array can
    /// be changed in place.
    /// </summary>
    [Serializable]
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

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// Rotates the point about the origin by the angle in degrees, clockwise on screen (the
        /// y axis points down), the same direction as System.Drawing.Drawing2D.Matrix.Rotate.
        /// </summary>
        public void Rotate(double angle)
        {
            double radians = angle * System.Math.PI / 180.0;
            double cos = System.Math.Cos(radians);
            double sin = System.Math.Sin(radians);
            float x = (float)(X * cos - Y * sin);
            float y = (float)(X * sin + Y * cos);
            X = x;
            Y = y;
        }

        /// <summary>
        /// Scales the point about the origin.
        /// </summary>
        public void Scale(double scaleX, double scaleY)
        {
            X = (float)(X * scaleX);
            Y = (float)(Y * scaleY);
        }

        public PointF Clone()
        {
            return new PointF(X, Y);
        }
    }
}
