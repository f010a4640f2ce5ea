/*
 * Builds a library path for a rectangle that may be rotated about its centre; the caller owns and
 * disposes the returned path.
 */
using System.Drawing.Drawing2D;
using Dalrivex.DesignAtoms.Model.Math;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class RotatedRectangleFExtensionMethods
    {
        public static Dalrivex.GraphicsMill.AdvancedDrawing.Path GetPath(this RotatedRectangleF rectangle)
        {
            var path = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            path.DrawRectangle(rectangle.ToRectangleF());

            // A zero angle skips the transform. Otherwise the path turns by Angle degrees about
            // Center: a 4 by 2 rectangle at (0,0), turned 90 degrees about (2,1), spans x 1 to 3
            // and y -1 to 3.
            if (rectangle.Angle != 0)
            {
                using (var transformation = new Matrix())
                {
                    transformation.RotateAt(rectangle.Angle, rectangle.Center.ToPointF());
                    path.ApplyTransform(transformation);
                }
            }

            return path;
        }
    }
}
