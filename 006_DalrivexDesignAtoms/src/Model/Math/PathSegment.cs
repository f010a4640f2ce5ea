using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// One command of a model path in absolute coordinates: "M" and "L" hold one point, "Q" a
    /// control point and the end point, "C" two control points and the end point, "Z" none.
    /// </summary>
    public class PathSegment
    {
        public PathSegment(string name, params PointF[] points)
        {
            Name = name;
            Points = points.ToList();
        }

        public string Name { get; }

        public List<PointF> Points { get; }

        public PathSegment Clone()
        {
            return new PathSegment(Name, Points.Select(p => p.Clone()).ToArray());
        }
    }
}
