using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed partial class Path
    {
        /// <summary>Creates an empty path.</summary>
        public unsafe Path()
        {
            _pPath = NativeLayouts.NativePath.Create((NativeLayouts.NativePath*)null);
            _points = new PathPointCollection(this);
        }

        private unsafe Path(SerializationInfo info, StreamingContext context)
            : this()
        {
            float[] values = (float[])info.GetValue("Points", typeof(float[]));
            byte[] types = (byte[])info.GetValue("Types", typeof(byte[]));
            AddGraphicsPath(new GraphicsPath(ToPoints(values), types));
        }

        private static PointF[] ToPoints(float[] values)
        {
            PointF[] points = new PointF[values.Length / 2];
            for (int i = 0; i < points.Length; i++)
                points[i] = new PointF(values[2 * i], values[2 * i + 1]);
            return points;
        }

        /// <summary>Writes the outline as the points and point types of a System.Drawing path.</summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            using (GraphicsPath path = ToGraphicsPath())
            {
                PointF[] points = path.PointCount == 0 ? new PointF[0] : path.PathPoints;
                float[] values = new float[points.Length * 2];
                for (int i = 0; i < points.Length; i++)
                {
                    values[2 * i] = points[i].X;
                    values[2 * i + 1] = points[i].Y;
                }
                info.AddValue("Points", values);
                info.AddValue("Types", path.PointCount == 0 ? new byte[0] : path.PathTypes);
            }
        }

        /// <summary>Creates a path from a clipping path of an image of the size.</summary>
        public static Path Create(Codecs.ClippingPath.Path clippingPath, int width, int height, bool allowEvenOddRule, int index)
        {
            if (clippingPath == null)
                throw new ArgumentNullException("clippingPath");
            Path path = new Path();
            using (GraphicsPath outline = clippingPath.CreateGraphicsPath(width, height, allowEvenOddRule))
            {
                path.AddGraphicsPath(outline);
            }
            return path;
        }

        /// <summary>Appends the figures of a System.Drawing path.</summary>
        internal void AddGraphicsPath(GraphicsPath source)
        {
            if (source.PointCount == 0)
                return;
            PointF[] points = source.PathPoints;
            byte[] types = source.PathTypes;
            for (int i = 0; i < points.Length; i++)
            {
                PathPointType type = (PathPointType)(types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask);
                if (type == PathPointType.Start)
                {
                    MoveTo(points[i]);
                }
                else if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask) == (byte)System.Drawing.Drawing2D.PathPointType.Bezier3 && i + 2 < points.Length)
                {
                    CurveTo(points[i], points[i + 1], points[i + 2]);
                    i += 2;
                }
                else
                {
                    LineTo(points[i]);
                }
                if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.CloseSubpath) != 0)
                    Close();
            }
        }

        /// <summary>Builds the System.Drawing path of the outline.</summary>
        internal unsafe GraphicsPath ToGraphicsPath()
        {
            GraphicsPath result = new GraphicsPath(FillMode.Winding);
            PointF current = PointF.Empty, start = PointF.Empty;
            foreach (ImagingFramework.PathCommand c in ImagingFramework.Paths.Get(GetPathStorage()).Commands)
            {
                PointF end = new PointF((float)c.X, (float)c.Y);
                switch (c.Type)
                {
                    case ImagingFramework.PathCommandType.MoveTo:
                        result.StartFigure();
                        start = end;
                        break;
                    case ImagingFramework.PathCommandType.LineTo:
                        result.AddLine(current, end);
                        break;
                    case ImagingFramework.PathCommandType.Cubic:
                        result.AddBezier(current, new PointF((float)c.C1X, (float)c.C1Y), new PointF((float)c.C2X, (float)c.C2Y), end);
                        break;
                    case ImagingFramework.PathCommandType.Quadratic:
                        PointF control = new PointF((float)c.C1X, (float)c.C1Y);
                        result.AddBezier(current,
                            new PointF(current.X + 2f / 3 * (control.X - current.X), current.Y + 2f / 3 * (control.Y - current.Y)),
                            new PointF(end.X + 2f / 3 * (control.X - end.X), end.Y + 2f / 3 * (control.Y - end.Y)), end);
                        break;
                    case ImagingFramework.PathCommandType.Close:
                        result.CloseFigure();
                        end = start;
                        break;
                }
                current = end;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Gets the smallest rectangle that holds the outline.</summary>
        public RectangleF GetBounds()
        {
            using (GraphicsPath path = ToGraphicsPath())
            {
                return path.PointCount == 0 ? RectangleF.Empty : path.GetBounds();
            }
        }

        /// <summary>Replaces curves by lines within the tolerance and the angle; the engine's curve fitting is not available.</summary>
        public void FitCurves(float tolerance, float angle)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot fit curves to a path.");
        }

        /// <summary>Replaces the outline by the outline of its stroke with the pen, flattened within the tolerance.</summary>
        public void Widen(Pen pen, float flatness)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            using (GraphicsPath path = ToGraphicsPath())
            using (System.Drawing.Pen gdiPen = new System.Drawing.Pen(System.Drawing.Color.Black, pen.Width))
            {
                path.Widen(gdiPen, new System.Drawing.Drawing2D.Matrix(), flatness);
                Clear();
                AddGraphicsPath(path);
            }
        }

        /// <summary>Gets the outer contours; the engine's contour analysis is not available.</summary>
        public Path GetOuterContours(FillingRule fillingRule)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot find the outer contours of a path.");
        }

        /// <summary>Frees the path block.</summary>
        private unsafe void ReleaseNative()
        {
            if (_pPath != null)
            {
                NativeLayouts.NativePath.Destroy(_pPath);
                _pPath = null;
            }
        }

        /// <summary>Creates a closed rectangle path.</summary>
        public static Path CreateRectanglePath(RectangleF rectangle)
        {
            Path path = new Path();
            path.DrawRectangle(rectangle);
            return path;
        }

        /// <summary>Gets the outline as a System.Drawing path.</summary>
        public GraphicsPath ToGdiPlusGraphicsPath()
        {
            return ToGraphicsPath();
        }

        /// <summary>Moves every point of the path by the offsets.</summary>
        public void Translate(float dx, float dy)
        {
            ApplyTransform(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, dx, dy));
        }

        /// <summary>Transforms every point of the path by the matrix.</summary>
        public unsafe void ApplyTransform(System.Drawing.Drawing2D.Matrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException("matrix");
            System.Collections.Generic.List<ImagingFramework.PathCommand> commands = ImagingFramework.Paths.Get(GetPathStorage()).Commands;
            for (int i = 0; i < commands.Count; i++)
            {
                ImagingFramework.PathCommand c = commands[i];
                PointF[] points = { new PointF((float)c.X, (float)c.Y), new PointF((float)c.C1X, (float)c.C1Y), new PointF((float)c.C2X, (float)c.C2Y) };
                matrix.TransformPoints(points);
                c.X = points[0].X; c.Y = points[0].Y; c.C1X = points[1].X; c.C1Y = points[1].Y; c.C2X = points[2].X; c.C2Y = points[2].Y;
                commands[i] = c;
            }
            GC.KeepAlive(this);
        }

        /// <summary>Transforms every point of the path by the matrix.</summary>
        public void ApplyTransform(Transforms.Matrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException("matrix");
            ApplyTransform((System.Drawing.Drawing2D.Matrix)matrix);
        }

        /// <summary>Gets the length of the outline, curves flattened.</summary>
        public float GetLength()
        {
            using (GraphicsPath path = ToGraphicsPath())
            {
                if (path.PointCount == 0)
                    return 0;
                path.Flatten();
                PointF[] points = path.PathPoints;
                byte[] types = path.PathTypes;
                double length = 0;
                for (int i = 1; i < points.Length; i++)
                {
                    if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask) == (byte)System.Drawing.Drawing2D.PathPointType.Start)
                        continue;
                    double dx = points[i].X - points[i - 1].X, dy = points[i].Y - points[i - 1].Y;
                    length += Math.Sqrt(dx * dx + dy * dy);
                }
                return (float)length;
            }
        }

        /// <summary>Creates a copy of the path.</summary>
        public unsafe Path Clone()
        {
            return new Path(GetIfwPath());
        }

        /// <summary>Joins the outline with another one; the engine's path clipper is not available.</summary>
        public void Union(Path path)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot combine paths (union).");
        }

        /// <summary>Keeps the area shared with another outline; the engine's path clipper is not available.</summary>
        public void Intersect(Path path)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot combine paths (intersection).");
        }

        /// <summary>Removes the area of another outline; the engine's path clipper is not available.</summary>
        public void Subtract(Path path)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot combine paths (subtraction).");
        }
    }
}
