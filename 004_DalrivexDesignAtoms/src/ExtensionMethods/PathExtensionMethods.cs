/*
 * Converts between the model's segment-based Path and the drawing library's point-based path, and
 * builds helpers on that conversion: GDI+ paths, bounds, ellipses and a rectangle test. Model
 * segments are named by letter and have a fixed point count. The library path is a flat list of
 * typed points in which one curve spans several consecutive points. ToAdvancedPath and ToModel
 * translate between the two forms.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Math = System.Math;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PathPointType = Dalrivex.GraphicsMill.AdvancedDrawing.PathPointType;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class PathExtensionMethods
    {
        /// <summary>
        /// A segment is emitted only when its point count fits its letter: one point for M and L,
        /// two for Q (control then end), three for C (two controls then end). Any other count, or a
        /// letter outside Z, M, L, Q and C, is skipped without error. The caller owns and disposes
        /// the returned path.
        /// </summary>
        public static Dalrivex.GraphicsMill.AdvancedDrawing.Path ToAdvancedPath(this Path sourcePath)
        {
            var gmPath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            foreach (var segment in sourcePath._segments)
            {
                switch (segment.Name.ToUpper()) //Ignoring case sensitivity
                {
                    case "Z":
                        gmPath.Close();
                        break;
                    case "M":
                        if (segment.Points.Count == 1)
                        {
                            gmPath.MoveTo(segment.Points[0].ToPointF());
                        }
                        break;
                    case "L":
                        if (segment.Points.Count == 1)
                        {
                            gmPath.LineTo(segment.Points[0].ToPointF());
                        }
                        break;
                    case "Q":
                        if (segment.Points.Count == 2)
                        {
                            gmPath.CurveTo(segment.Points[0].ToPointF(), segment.Points[1].ToPointF());
                        }
                        break;
                    case "C":
                        if (segment.Points.Count == 3)
                        {
                            gmPath.CurveTo(segment.Points[0].ToPointF(), segment.Points[1].ToPointF(), segment.Points[2].ToPointF());
                        }
                        break;
                }
            }

            return gmPath;
        }

        public static GraphicsPath ToGraphicsPath(this Path path)
        {
            // The temporary library path is disposed once converted; the returned GraphicsPath is
            // a separate object that the caller must dispose.
            using (var advancedPath = path.ToAdvancedPath())
            {
                return advancedPath.ToGdiPlusGraphicsPath();
            }
        }

        public static RectangleF GetBounds(this Path path)
        {
            return path.ToAdvancedPath().GetBounds();
        }

        /// <summary>
        /// Each library curve is a run of points of one Bezier type, so the loop takes a whole
        /// curve at once and moves i past the extra points. Start(0,0), Bezier3(1,0), Bezier3(2,1),
        /// Bezier3(2,2), Close gives MoveTo(0,0), CubicTo(1,0, 2,1, 2,2) with i jumping by 2, then
        /// Close.
        /// </summary>
        public static Path ToModel(this Dalrivex.GraphicsMill.AdvancedDrawing.Path advancedPath)
        {
            var result = new Path();

            for (var i = 0; i < advancedPath.Points.Count; i++)
            {
                var point = advancedPath.Points[i];
                switch (point.Type)
                {
                    case PathPointType.Close:
                    {
                        result.Close();
                        break;
                    }
                    case PathPointType.Start:
                    {
                        result.MoveTo(point.X, point.Y);
                        break;
                    }
                    case PathPointType.Line:
                    {
                        result.LineTo(point.X, point.Y);
                        break;
                    }
                    case PathPointType.Bezier2:
                    {
                        var next = advancedPath.Points[i + 1];
                        // A quadratic needs both its control point and its end point. If the next
                        // point is not also Bezier2, the lone point becomes a straight line.
                        if (next.Type == PathPointType.Bezier2)
                        {
                            result.QuadraticTo(point.X, point.Y, next.X, next.Y);
                            i++;
                        }
                        else
                        {
                            result.LineTo(point.X, point.Y);
                        }

                        break;
                    }
                    case PathPointType.Bezier3:
                    {
                        var next = advancedPath.Points[i + 1];
                        var nextNext = advancedPath.Points[i + 2];
                        // A cubic needs three Bezier3 points in a row; otherwise only the current
                        // point is kept, as a line.
                        if (next.Type == PathPointType.Bezier3 && nextNext.Type == PathPointType.Bezier3)
                        {
                            result.CubicTo(point.X, point.Y, next.X, next.Y, nextNext.X, nextNext.Y);
                            i += 2;
                        }
                        else
                        {
                            result.LineTo(point.X, point.Y);
                        }
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The ellipse is drawn into the given bounding box on a temporary library path and copied
        /// into a new model path. The result does not depend on the disposed temporary.
        /// </summary>
        public static Path CreateEllipsePath(float x, float y, float width, float height)
        {
            using (var gmPath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path())
            {
                gmPath.DrawEllipse(x, y, width, height);
                return gmPath.ToModel();
            }
        }

        public static Path CreateEllipsePath(RectangleF rectangle)
        {
            return CreateEllipsePath(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static RectangleF CalculateBounds(this Path path)
        {
            using (var gmPath = path.ToAdvancedPath())
            {
                return gmPath.GetBounds();
            }
        }

        /// <summary>
        /// Converts to a temporary library path and runs the library-path test with the same
        /// tolerance.
        /// </summary>
        public static bool IsRectangular(this Path path, double tolerance = 0.01)
        {
            using (var gmPath = path.ToAdvancedPath())
            {
                return gmPath.IsRectangular(tolerance);
            }
        }

        /// <summary>
        /// A null path is never rectangular. The point-pattern test runs first. Only when it fails
        /// does the geometric check run: the path is subtracted from its own bounding rectangle and
        /// the remainder is examined.
        /// </summary>
        public static bool IsRectangular(this Dalrivex.GraphicsMill.AdvancedDrawing.Path path, double tolerance = 0.01)
        {
            if (path == null)
            {
                return false;
            }

            if (IsRectangularAlgorithm1(path, tolerance))
            {
                return true;
            }

            using (var rectanglePath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path())
            {
                // A path that covers its whole bounding box leaves an empty difference.
                rectanglePath.DrawRectangle(path.GetBounds());
                using (var diffPath = Dalrivex.GraphicsMill.AdvancedDrawing.Path.Subtract(rectanglePath, path))
                {
                    // Test whether the path is empty.
                    if (diffPath.Points.Empty())
                    {
                        return true;
                    }

                    var diffPathBounds = diffPath.GetBounds();
                    // A remainder thinner than tolerance in either direction still counts: with
                    // 0.01, difference bounds 0.005 wide and 50 high return true.
                    if (diffPathBounds.Width <= tolerance || diffPathBounds.Height <= tolerance)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts only Start, three or four Lines, then Close, which is five or six points. The
        /// first four points are the corners; with six points the fifth is not checked.
        /// </summary>
        private static bool IsRectangularAlgorithm1(Dalrivex.GraphicsMill.AdvancedDrawing.Path path, double tolerance)
        {
            var pointCount = path.Points.Count;

            // Test the point count first.
            if (pointCount != 5 && pointCount != 6)
            {
                return false;
            }

            // Test the start and end points.
            if (path.Points.First().Type != PathPointType.Start)
            {
                return false;
            }
            if (path.Points.Last().Type != PathPointType.Close)
            {
                return false;
            }  

            // All other points have to be of Line type.
            if (path.Points.Skip(1).Take(pointCount - 2).Any(x => x.Type != PathPointType.Line))
            {
                return false;
            }

            PointF ToPoint(PathPoint pathPoint)
            {
                return new PointF(pathPoint.X, pathPoint.Y);
            }

            // Test distances from the center of the rectangle to its corners.
            var p1 = ToPoint(path.Points[0]);
            var p2 = ToPoint(path.Points[1]);
            var p3 = ToPoint(path.Points[2]);
            var p4 = ToPoint(path.Points[3]);
            // The four corners pass when all lie at the same squared distance from their average,
            // which holds for a rectangle at any rotation. For (0,0), (4,0), (4,2), (0,2) the
            // centre is (2,1) and each squared distance is 5. The tolerance applies to the squared
            // values.
            var xc = (p1.X + p2.X + p3.X + p4.X) / 4;
            var yc = (p1.Y + p2.Y + p3.Y + p4.Y) / 4;
            var l1Square = Math.Pow(xc - p1.X, 2) + Math.Pow(yc - p1.Y, 2);
            var l2Square = Math.Pow(xc - p2.X, 2) + Math.Pow(yc - p2.Y, 2);
            var l3Square = Math.Pow(xc - p3.X, 2) + Math.Pow(yc - p3.Y, 2);
            var l4Square = Math.Pow(xc - p4.X, 2) + Math.Pow(yc - p4.Y, 2);

            return Dalrivex.DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(l1Square, l2Square, tolerance) &&
                   Dalrivex.DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(l1Square, l3Square, tolerance) &&
                   Dalrivex.DesignAtoms.Model.Math.Utils.EqualsOfFloatNumbers(l1Square, l4Square, tolerance);
        }
    }
}
