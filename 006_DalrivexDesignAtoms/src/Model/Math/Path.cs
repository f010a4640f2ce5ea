using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// A vector path of the design model: a list of move, line, quadratic and cubic Bézier and
    /// close commands in absolute coordinates. It reads and writes SVG path data; geometric
    /// changes (RotateAt, Scale, Translate, Transform) are made in place.
    /// </summary>
    public class Path
    {
        internal readonly List<PathSegment> _segments = new List<PathSegment>();

        // Cubic Bézier control distance approximating a quarter of a circle.
        private const double Kappa = 0.5522847498307936;

        public bool IsEmpty => _segments.Count == 0;

        public void MoveTo(float x, float y)
        {
            _segments.Add(new PathSegment("M", new PointF(x, y)));
        }

        public void LineTo(float x, float y)
        {
            _segments.Add(new PathSegment("L", new PointF(x, y)));
        }

        public void QuadraticTo(float cx, float cy, float x, float y)
        {
            _segments.Add(new PathSegment("Q", new PointF(cx, cy), new PointF(x, y)));
        }

        public void CubicTo(float cx1, float cy1, float cx2, float cy2, float x, float y)
        {
            _segments.Add(new PathSegment("C", new PointF(cx1, cy1), new PointF(cx2, cy2), new PointF(x, y)));
        }

        public void Close()
        {
            _segments.Add(new PathSegment("Z"));
        }

        public Path Clone()
        {
            var clone = new Path();
            clone._segments.AddRange(_segments.Select(s => s.Clone()));
            return clone;
        }

        /// <summary>
        /// The first point of the path, or the origin for an empty path.
        /// </summary>
        public PointF GetFirstPoint()
        {
            var segment = _segments.FirstOrDefault(s => s.Points.Count > 0);
            return segment != null ? segment.Points[segment.Points.Count - 1].Clone() : new PointF(0, 0);
        }

        private IEnumerable<PointF> AllPoints => _segments.SelectMany(s => s.Points);

        public void RotateAt(double angle, PointF center)
        {
            foreach (var point in AllPoints)
                point.RotateAt(angle, center);
        }

        /// <summary>
        /// Scales the path about the origin.
        /// </summary>
        public void Scale(double scaleX, double scaleY)
        {
            foreach (var point in AllPoints)
                point.Scale(scaleX, scaleY);
        }

        public void Translate(double dx, double dy)
        {
            foreach (var point in AllPoints)
                point.Translate(dx, dy);
        }

        /// <summary>
        /// Applies the transform with scale and rotation about the center.
        /// </summary>
        public void Transform(Transform transform, PointF center)
        {
            foreach (var point in AllPoints)
                point.Transform(transform, center);
        }

        /// <summary>
        /// The exact bounds of the path, curves included (their extreme points, not their control
        /// points). An empty path gives an empty rectangle.
        /// </summary>
        public RectangleF GetBounds()
        {
            if (IsEmpty)
                return RectangleF.Empty;

            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            void Add(double x, double y)
            {
                minX = System.Math.Min(minX, x);
                minY = System.Math.Min(minY, y);
                maxX = System.Math.Max(maxX, x);
                maxY = System.Math.Max(maxY, y);
            }

            PointF current = null, start = null;
            foreach (var segment in _segments)
            {
                var p = segment.Points;
                switch (segment.Name)
                {
                    case "M":
                        current = start = p[0];
                        Add(p[0].X, p[0].Y);
                        break;
                    case "L":
                        current = p[0];
                        Add(p[0].X, p[0].Y);
                        break;
                    case "Q":
                    case "C":
                        var from = current ?? p[0];
                        var controls = new[] { from }.Concat(p).ToArray();
                        foreach (var t in CurveExtremes(controls))
                        {
                            var q = BezierPoint(controls, t);
                            Add(q.Item1, q.Item2);
                        }
                        current = p[p.Count - 1];
                        Add(current.X, current.Y);
                        break;
                    case "Z":
                        current = start;
                        break;
                }
            }

            return RectangleF.FromLTRB((float)minX, (float)minY, (float)maxX, (float)maxY);
        }

        private static Tuple<double, double> BezierPoint(PointF[] p, double t)
        {
            var u = 1 - t;
            if (p.Length == 3)
                return Tuple.Create(u * u * p[0].X + 2 * u * t * p[1].X + t * t * p[2].X,
                    u * u * p[0].Y + 2 * u * t * p[1].Y + t * t * p[2].Y);
            return Tuple.Create(u * u * u * p[0].X + 3 * u * u * t * p[1].X + 3 * u * t * t * p[2].X + t * t * t * p[3].X,
                u * u * u * p[0].Y + 3 * u * u * t * p[1].Y + 3 * u * t * t * p[2].Y + t * t * t * p[3].Y);
        }

        /// <summary>
        /// Parameters in (0, 1) where the curve's derivative is zero in x or y.
        /// </summary>
        private static IEnumerable<double> CurveExtremes(PointF[] p)
        {
            var result = new List<double>();
            foreach (var axis in new Func<PointF, double>[] { q => q.X, q => q.Y })
            {
                if (p.Length == 3)
                {
                    var d = axis(p[0]) - 2 * axis(p[1]) + axis(p[2]);
                    if (System.Math.Abs(d) > 1e-12)
                        result.Add((axis(p[0]) - axis(p[1])) / d);
                }
                else
                {
                    // Derivative: a t^2 + b t + c.
                    double p0 = axis(p[0]), p1 = axis(p[1]), p2 = axis(p[2]), p3 = axis(p[3]);
                    var a = -p0 + 3 * p1 - 3 * p2 + p3;
                    var b = 2 * (p0 - 2 * p1 + p2);
                    var c = p1 - p0;
                    if (System.Math.Abs(a) < 1e-12)
                    {
                        if (System.Math.Abs(b) > 1e-12)
                            result.Add(-c / b);
                    }
                    else
                    {
                        var disc = b * b - 4 * a * c;
                        if (disc >= 0)
                        {
                            var sq = System.Math.Sqrt(disc);
                            result.Add((-b + sq) / (2 * a));
                            result.Add((-b - sq) / (2 * a));
                        }
                    }
                }
            }
            return result.Where(t => t > 0 && t < 1);
        }

        public static Path CreateRectanglePath(RectangleF rectangle)
        {
            return CreateRectanglePath(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static Path CreateRectanglePath(float x, float y, float width, float height)
        {
            var path = new Path();
            path.MoveTo(x, y);
            path.LineTo(x + width, y);
            path.LineTo(x + width, y + height);
            path.LineTo(x, y + height);
            path.Close();
            return path;
        }

        /// <summary>
        /// A rectangle with its corners rounded by quarter circles of the radius (limited to half
        /// of the shorter side).
        /// </summary>
        public static Path CreateRoundedRectanglePath(RectangleF rectangle, float radius)
        {
            var r = System.Math.Min(radius, System.Math.Min(rectangle.Width, rectangle.Height) / 2);
            if (r <= 0)
                return CreateRectanglePath(rectangle);

            float l = rectangle.Left, t = rectangle.Top, ri = rectangle.Right, b = rectangle.Bottom;
            var k = (float)(r * (1 - Kappa));
            var path = new Path();
            path.MoveTo(l + r, t);
            path.LineTo(ri - r, t);
            path.CubicTo(ri - k, t, ri, t + k, ri, t + r);
            path.LineTo(ri, b - r);
            path.CubicTo(ri, b - k, ri - k, b, ri - r, b);
            path.LineTo(l + r, b);
            path.CubicTo(l + k, b, l, b - k, l, b - r);
            path.LineTo(l, t + r);
            path.CubicTo(l, t + k, l + k, t, l + r, t);
            path.Close();
            return path;
        }

        /// <summary>
        /// A rectangle with each corner rounded by an elliptic quarter arc of its own radii, given
        /// in the order top-left, top-right, bottom-right, bottom-left (Width is the horizontal
        /// radius, Height the vertical one). Null radii give a plain rectangle.
        /// </summary>
        public static Path CreateRoundedRectanglePath(RectangleF rectangle, SizeF[] radiuses)
        {
            if (radiuses == null)
                return CreateRectanglePath(rectangle);

            float l = rectangle.Left, t = rectangle.Top, ri = rectangle.Right, b = rectangle.Bottom;
            SizeF tl = radiuses[0], tr = radiuses[1], br = radiuses[2], bl = radiuses[3];
            var k = (float)(1 - Kappa);
            var path = new Path();
            path.MoveTo(l + tl.Width, t);
            path.LineTo(ri - tr.Width, t);
            path.CubicTo(ri - tr.Width * k, t, ri, t + tr.Height * k, ri, t + tr.Height);
            path.LineTo(ri, b - br.Height);
            path.CubicTo(ri, b - br.Height * k, ri - br.Width * k, b, ri - br.Width, b);
            path.LineTo(l + bl.Width, b);
            path.CubicTo(l + bl.Width * k, b, l, b - bl.Height * k, l, b - bl.Height);
            path.LineTo(l, t + tl.Height);
            path.CubicTo(l, t + tl.Height * k, l + tl.Width * k, t, l + tl.Width, t);
            path.Close();
            return path;
        }

        /// <summary>
        /// An ellipse inscribed in the rectangle, made of four cubic Bézier arcs starting at the
        /// rightmost point.
        /// </summary>
        public static Path CreateEllipsePath(RectangleF rectangle)
        {
            var rx = rectangle.Width / 2.0;
            var ry = rectangle.Height / 2.0;
            var cx = rectangle.X + rx;
            var cy = rectangle.Y + ry;
            var kx = (float)(rx * Kappa);
            var ky = (float)(ry * Kappa);
            float l = rectangle.Left, t = rectangle.Top, r = rectangle.Right, b = rectangle.Bottom;
            float x = (float)cx, y = (float)cy;

            var path = new Path();
            path.MoveTo(r, y);
            path.CubicTo(r, y + ky, x + kx, b, x, b);
            path.CubicTo(x - kx, b, l, y + ky, l, y);
            path.CubicTo(l, y - ky, x - kx, t, x, t);
            path.CubicTo(x + kx, t, r, y - ky, r, y);
            path.Close();
            return path;
        }

        #region SVG

        /// <summary>
        /// Writes the path as SVG path data with absolute commands, for example
        /// "M 0 0 L 10 0 L 10 5 Z".
        /// </summary>
        public string ToSvgString()
        {
            var sb = new StringBuilder();
            foreach (var segment in _segments)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(segment.Name);
                foreach (var point in segment.Points)
                {
                    sb.Append(' ').Append(point.X.ToString("R", CultureInfo.InvariantCulture));
                    sb.Append(' ').Append(point.Y.ToString("R", CultureInfo.InvariantCulture));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads SVG path data (all commands of the SVG path grammar, absolute and relative).
        /// Horizontal and vertical lines become lines, smooth curves get their reflected control
        /// point, and elliptical arcs become cubic Béziers.
        /// </summary>
        public static Path FromSvgString(string svg)
        {
            var path = new Path();
            var tokens = Tokenize(svg ?? string.Empty);
            var pos = 0;
            char command = ' ';
            double cx = 0, cy = 0, sx = 0, sy = 0;
            // The last control point, for the smooth curve commands.
            double? lastCtrlX = null, lastCtrlY = null;
            char lastCommand = ' ';

            bool HasNumber() => pos < tokens.Count && !(tokens[pos].Length == 1 && char.IsLetter(tokens[pos][0]));
            double Next()
            {
                if (!HasNumber())
                    throw new FormatException("Path data is incomplete: " + svg);
                return double.Parse(tokens[pos++], NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            while (pos < tokens.Count)
            {
                if (!HasNumber())
                {
                    command = tokens[pos++][0];
                }
                else if (command == ' ')
                {
                    throw new FormatException("Path data must begin with a command: " + svg);
                }

                var relative = char.IsLower(command);
                var upper = char.ToUpperInvariant(command);
                double ox = relative ? cx : 0, oy = relative ? cy : 0;

                switch (upper)
                {
                    case 'M':
                        cx = ox + Next();
                        cy = oy + Next();
                        sx = cx;
                        sy = cy;
                        path.MoveTo((float)cx, (float)cy);
                        // Further coordinate pairs after a move are lines.
                        command = relative ? 'l' : 'L';
                        lastCtrlX = null;
                        break;
                    case 'L':
                        cx = ox + Next();
                        cy = oy + Next();
                        path.LineTo((float)cx, (float)cy);
                        lastCtrlX = null;
                        break;
                    case 'H':
                        cx = ox + Next();
                        path.LineTo((float)cx, (float)cy);
                        lastCtrlX = null;
                        break;
                    case 'V':
                        cy = oy + Next();
                        path.LineTo((float)cx, (float)cy);
                        lastCtrlX = null;
                        break;
                    case 'C':
                    case 'S':
                    {
                        double x1, y1;
                        if (upper == 'C')
                        {
                            x1 = ox + Next();
                            y1 = oy + Next();
                        }
                        else if (lastCtrlX != null && "CS".IndexOf(char.ToUpperInvariant(lastCommand)) >= 0)
                        {
                            x1 = 2 * cx - lastCtrlX.Value;
                            y1 = 2 * cy - lastCtrlY.Value;
                        }
                        else
                        {
                            x1 = cx;
                            y1 = cy;
                        }
                        var x2 = ox + Next();
                        var y2 = oy + Next();
                        cx = ox + Next();
                        cy = oy + Next();
                        path.CubicTo((float)x1, (float)y1, (float)x2, (float)y2, (float)cx, (float)cy);
                        lastCtrlX = x2;
                        lastCtrlY = y2;
                        break;
                    }
                    case 'Q':
                    case 'T':
                    {
                        double x1, y1;
                        if (upper == 'Q')
                        {
                            x1 = ox + Next();
                            y1 = oy + Next();
                        }
                        else if (lastCtrlX != null && "QT".IndexOf(char.ToUpperInvariant(lastCommand)) >= 0)
                        {
                            x1 = 2 * cx - lastCtrlX.Value;
                            y1 = 2 * cy - lastCtrlY.Value;
                        }
                        else
                        {
                            x1 = cx;
                            y1 = cy;
                        }
                        cx = ox + Next();
                        cy = oy + Next();
                        path.QuadraticTo((float)x1, (float)y1, (float)cx, (float)cy);
                        lastCtrlX = x1;
                        lastCtrlY = y1;
                        break;
                    }
                    case 'A':
                    {
                        var rx = Next();
                        var ry = Next();
                        var rotation = Next();
                        var largeArc = Next() != 0;
                        var sweep = Next() != 0;
                        var x = ox + Next();
                        var y = oy + Next();
                        AddArc(path, cx, cy, rx, ry, rotation, largeArc, sweep, x, y);
                        cx = x;
                        cy = y;
                        lastCtrlX = null;
                        break;
                    }
                    case 'Z':
                        path.Close();
                        cx = sx;
                        cy = sy;
                        lastCtrlX = null;
                        break;
                    default:
                        throw new FormatException("Unknown path command '" + command + "': " + svg);
                }
                lastCommand = command;
            }

            return path;
        }

        private static List<string> Tokenize(string svg)
        {
            var tokens = new List<string>();
            var i = 0;
            while (i < svg.Length)
            {
                var c = svg[i];
                if (char.IsWhiteSpace(c) || c == ',')
                {
                    i++;
                }
                else if (char.IsLetter(c) && c != 'e' && c != 'E')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    var start = i;
                    if (c == '+' || c == '-')
                        i++;
                    var dot = false;
                    while (i < svg.Length && (char.IsDigit(svg[i]) || (svg[i] == '.' && !dot)))
                    {
                        dot |= svg[i] == '.';
                        i++;
                    }
                    if (i < svg.Length && (svg[i] == 'e' || svg[i] == 'E'))
                    {
                        i++;
                        if (i < svg.Length && (svg[i] == '+' || svg[i] == '-'))
                            i++;
                        while (i < svg.Length && char.IsDigit(svg[i]))
                            i++;
                    }
                    if (i == start)
                        throw new FormatException("Unexpected character '" + c + "' in path data: " + svg);
                    tokens.Add(svg.Substring(start, i - start));
                }
            }
            return tokens;
        }

        /// <summary>
        /// Converts an SVG elliptical arc (endpoint form) to cubic Béziers of at most 90 degrees
        /// each, following the SVG implementation notes (F.6.5).
        /// </summary>
        private static void AddArc(Path path, double x1, double y1, double rx, double ry, double rotation,
            bool largeArc, bool sweep, double x2, double y2)
        {
            if (rx == 0 || ry == 0 || (x1 == x2 && y1 == y2))
            {
                path.LineTo((float)x2, (float)y2);
                return;
            }

            rx = System.Math.Abs(rx);
            ry = System.Math.Abs(ry);
            var phi = Utils.ConvertDegreeToRadian(rotation);
            var cos = System.Math.Cos(phi);
            var sin = System.Math.Sin(phi);

            var dx = (x1 - x2) / 2;
            var dy = (y1 - y2) / 2;
            var x1p = cos * dx + sin * dy;
            var y1p = -sin * dx + cos * dy;

            var lambda = x1p * x1p / (rx * rx) + y1p * y1p / (ry * ry);
            if (lambda > 1)
            {
                rx *= System.Math.Sqrt(lambda);
                ry *= System.Math.Sqrt(lambda);
            }

            var num = rx * rx * ry * ry - rx * rx * y1p * y1p - ry * ry * x1p * x1p;
            var den = rx * rx * y1p * y1p + ry * ry * x1p * x1p;
            var coef = System.Math.Sqrt(System.Math.Max(0, num / den)) * (largeArc == sweep ? -1 : 1);
            var cxp = coef * rx * y1p / ry;
            var cyp = -coef * ry * x1p / rx;

            var centerX = cos * cxp - sin * cyp + (x1 + x2) / 2;
            var centerY = sin * cxp + cos * cyp + (y1 + y2) / 2;

            double Angle(double ux, double uy, double vx, double vy)
                => System.Math.Atan2(ux * vy - uy * vx, ux * vx + uy * vy);

            var theta1 = Angle(1, 0, (x1p - cxp) / rx, (y1p - cyp) / ry);
            var delta = Angle((x1p - cxp) / rx, (y1p - cyp) / ry, (-x1p - cxp) / rx, (-y1p - cyp) / ry);
            if (!sweep && delta > 0)
                delta -= 2 * System.Math.PI;
            else if (sweep && delta < 0)
                delta += 2 * System.Math.PI;

            var count = (int)System.Math.Ceiling(System.Math.Abs(delta) / (System.Math.PI / 2) - 1e-9);
            var step = delta / count;
            var k = 4.0 / 3.0 * System.Math.Tan(step / 4);

            System.Drawing.PointF Point(double t)
            {
                var px = rx * System.Math.Cos(t);
                var py = ry * System.Math.Sin(t);
                return new System.Drawing.PointF((float)(cos * px - sin * py + centerX), (float)(sin * px + cos * py + centerY));
            }

            var theta = theta1;
            for (var i = 0; i < count; i++)
            {
                var next = theta + step;
                // Control points: start + k * tangent(start), end - k * tangent(end).
                var sx = rx * System.Math.Cos(theta) - k * rx * System.Math.Sin(theta);
                var sy = ry * System.Math.Sin(theta) + k * ry * System.Math.Cos(theta);
                var ex = rx * System.Math.Cos(next) + k * rx * System.Math.Sin(next);
                var ey = ry * System.Math.Sin(next) - k * ry * System.Math.Cos(next);
                var end = Point(next);
                path.CubicTo((float)(cos * sx - sin * sy + centerX), (float)(sin * sx + cos * sy + centerY),
                    (float)(cos * ex - sin * ey + centerX), (float)(sin * ex + cos * ey + centerY),
                    i == count - 1 ? (float)x2 : end.X, i == count - 1 ? (float)y2 : end.Y);
                theta = next;
            }
        }

        #endregion

        #region Equality

        public bool Equals(Path other, double tolerance)
        {
            if (other == null || other._segments.Count != _segments.Count)
                return false;
            for (var i = 0; i < _segments.Count; i++)
            {
                var a = _segments[i];
                var b = other._segments[i];
                if (a.Name != b.Name || a.Points.Count != b.Points.Count)
                    return false;
                for (var j = 0; j < a.Points.Count; j++)
                {
                    if (!Utils.EqualsOfFloatNumbers(a.Points[j].X, b.Points[j].X, tolerance) ||
                        !Utils.EqualsOfFloatNumbers(a.Points[j].Y, b.Points[j].Y, tolerance))
                        return false;
                }
            }
            return true;
        }

        public static bool Equals(Path a, Path b, double tolerance)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            return a.Equals(b, tolerance);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Path, Utils.DefaultTolerance);
        }

        public override int GetHashCode()
        {
            return _segments.Count;
        }

        #endregion

        public override string ToString()
        {
            return ToSvgString();
        }
    }
}
