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

        /// <summary>Scales every point of the path about the origin by the factors.</summary>
        public void Scale(float sx, float sy)
        {
            ApplyTransform(new System.Drawing.Drawing2D.Matrix(sx, 0, 0, sy, 0, 0));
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
        public unsafe Path(Path path)
            : this((path ?? throw new ArgumentNullException("path")).GetIfwPath())
        {
        }

        /// <summary>Creates a copy of the path.</summary>
        public unsafe Path Clone()
        {
            return new Path(GetIfwPath());
        }

        /// <summary>
        /// Creates the path of the area both paths cover. Curves are flattened; a convex second
        /// outline clips exactly, any other one through the scan rectangles of a System.Drawing region.
        /// </summary>
        public static Path Intersect(Path path1, Path path2)
        {
            if (path1 == null)
                throw new ArgumentNullException("path1");
            if (path2 == null)
                throw new ArgumentNullException("path2");
            Path result = new Path();
            using (GraphicsPath subject = path1.ToGraphicsPath())
            using (GraphicsPath clip = path2.ToGraphicsPath())
            {
                subject.Flatten();
                clip.Flatten();
                System.Collections.Generic.List<PointF[]> clipFigures = Figures(clip);
                if (clipFigures.Count == 1 && IsConvex(clipFigures[0]))
                {
                    foreach (PointF[] figure in Figures(subject))
                    {
                        PointF[] clipped = ClipConvex(figure, clipFigures[0]);
                        if (clipped.Length < 3)
                            continue;
                        result.MoveTo(clipped[0]);
                        for (int i = 1; i < clipped.Length; i++)
                            result.LineTo(clipped[i]);
                        result.Close();
                    }
                }
                else
                {
                    using (Region region = new Region(subject))
                    using (System.Drawing.Drawing2D.Matrix identity = new System.Drawing.Drawing2D.Matrix())
                    {
                        region.Intersect(clip);
                        foreach (RectangleF r in region.GetRegionScans(identity))
                            result.DrawRectangle(r);
                    }
                }
            }
            return result;
        }

        /// <summary>Gets the area of the first path that the second one does not cover, as rows of rectangles at an eighth of a unit.</summary>
        public static Path Subtract(Path path1, Path path2)
        {
            return Combine(path1, path2, (region, other) => region.Exclude(other));
        }

        /// <summary>Gets the area either path covers, as rows of rectangles at an eighth of a unit.</summary>
        public static Path Union(Path path1, Path path2)
        {
            return Combine(path1, path2, (region, other) => region.Union(other));
        }

        private static Path Combine(Path path1, Path path2, Action<Region, GraphicsPath> operation)
        {
            if (path1 == null)
                throw new ArgumentNullException("path1");
            if (path2 == null)
                throw new ArgumentNullException("path2");
            const float step = 8f;
            Path result = new Path();
            using (GraphicsPath subject = path1.ToGraphicsPath())
            using (GraphicsPath other = path2.ToGraphicsPath())
            using (Region region = new Region(subject))
            using (System.Drawing.Drawing2D.Matrix scale = new System.Drawing.Drawing2D.Matrix(step, 0, 0, step, 0, 0))
            {
                operation(region, other);
                foreach (RectangleF r in region.GetRegionScans(scale))
                    result.DrawRectangle(new RectangleF(r.X / step, r.Y / step, r.Width / step, r.Height / step));
            }
            return result;
        }

        private static System.Collections.Generic.List<PointF[]> Figures(GraphicsPath path)
        {
            System.Collections.Generic.List<PointF[]> figures = new System.Collections.Generic.List<PointF[]>();
            if (path.PointCount == 0)
                return figures;
            PointF[] points = path.PathPoints;
            byte[] types = path.PathTypes;
            System.Collections.Generic.List<PointF> current = new System.Collections.Generic.List<PointF>();
            for (int i = 0; i < points.Length; i++)
            {
                if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask) == (byte)System.Drawing.Drawing2D.PathPointType.Start && current.Count > 0)
                {
                    figures.Add(current.ToArray());
                    current.Clear();
                }
                current.Add(points[i]);
            }
            if (current.Count > 0)
                figures.Add(current.ToArray());
            return figures;
        }

        private static float Cross(PointF a, PointF b, PointF p)
        {
            return (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        }

        private static bool IsConvex(PointF[] polygon)
        {
            int sign = 0;
            for (int i = 0; i < polygon.Length; i++)
            {
                float c = Cross(polygon[i], polygon[(i + 1) % polygon.Length], polygon[(i + 2) % polygon.Length]);
                if (Math.Abs(c) < 1e-6f)
                    continue;
                int s = Math.Sign(c);
                if (sign != 0 && s != sign)
                    return false;
                sign = s;
            }
            return sign != 0;
        }

        /// <summary>Clips a polygon by a convex polygon, edge by edge.</summary>
        private static PointF[] ClipConvex(PointF[] subject, PointF[] clip)
        {
            float orientation = 0;
            for (int i = 0; i < clip.Length; i++)
                orientation += Cross(clip[i], clip[(i + 1) % clip.Length], clip[(i + 2) % clip.Length]);
            System.Collections.Generic.List<PointF> output = new System.Collections.Generic.List<PointF>(subject);
            for (int e = 0; e < clip.Length && output.Count > 0; e++)
            {
                PointF a = clip[e], b = clip[(e + 1) % clip.Length];
                if (a == b)
                    continue;
                System.Collections.Generic.List<PointF> input = output;
                output = new System.Collections.Generic.List<PointF>();
                Func<PointF, bool> inside = p => Cross(a, b, p) * orientation >= 0;
                for (int i = 0; i < input.Count; i++)
                {
                    PointF current = input[i], previous = input[(i + input.Count - 1) % input.Count];
                    bool currentIn = inside(current), previousIn = inside(previous);
                    if (currentIn != previousIn)
                    {
                        float d1 = Cross(a, b, previous), d2 = Cross(a, b, current);
                        float t = d1 / (d1 - d2);
                        output.Add(new PointF(previous.X + t * (current.X - previous.X), previous.Y + t * (current.Y - previous.Y)));
                    }
                    if (currentIn)
                        output.Add(current);
                }
            }
            return output.ToArray();
        }
    }
}
