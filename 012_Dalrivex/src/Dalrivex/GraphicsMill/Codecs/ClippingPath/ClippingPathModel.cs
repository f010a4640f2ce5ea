using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalrivex.GraphicsMill.Codecs.ClippingPath
{
    /// <summary>A point of a clipping path; coordinates are fractions of the image width and height.</summary>
    public class PathPoint
    {
        public PathPoint(PointF anchor)
        {
            Anchor = anchor;
        }

        public PointF Anchor { get; private set; }
    }

    /// <summary>A point of a clipping path with the control points of the curves before and after it.</summary>
    public sealed class PathBezierPoint : PathPoint
    {
        public PathBezierPoint(PointF precedingControl, PointF anchor, PointF leavingControl)
            : base(anchor)
        {
            PrecedingControl = precedingControl;
            LeavingControl = leavingControl;
        }

        public PointF PrecedingControl { get; private set; }

        public PointF LeavingControl { get; private set; }
    }

    public sealed partial class Subpath
    {
        public Subpath(IEnumerable<PathPoint> points, bool isClosed, FillRule fillRule)
        {
            if (points == null)
                throw new ArgumentNullException("points");
            _points = new List<PathPoint>(points);
            _isClosed = isClosed;
            _fillRule = fillRule;
        }
    }

    /// <summary>A named clipping path of an image: subpaths in image-relative coordinates.</summary>
    public sealed class Path
    {
        private readonly List<Subpath> _subpaths;

        public Path(string name, IEnumerable<Subpath> subpaths)
        {
            if (subpaths == null)
                throw new ArgumentNullException("subpaths");
            Name = name;
            _subpaths = new List<Subpath>(subpaths);
        }

        public string Name { get; private set; }

        public ReadOnlyCollection<Subpath> Subpaths
        {
            get { return _subpaths.AsReadOnly(); }
        }

        /// <summary>Builds the outline in pixels of an image of the size.</summary>
        internal GraphicsPath CreateGraphicsPath(int width, int height, bool allowEvenOddRule)
        {
            GraphicsPath result = new GraphicsPath(allowEvenOddRule ? FillMode.Alternate : FillMode.Winding);
            foreach (Subpath subpath in _subpaths)
                subpath.AddToGraphicsPath(result, width, height);
            return result;
        }
    }
}
