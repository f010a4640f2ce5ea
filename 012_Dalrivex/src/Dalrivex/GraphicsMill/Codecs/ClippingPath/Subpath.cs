using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System;

namespace Dalrivex.GraphicsMill.Codecs.ClippingPath
{
    /// <summary>
    /// A subpath of a clipping path used for representing details of the clipping path shape.
    /// </summary>
    /// <example>
    /// <code source="CodeExamples\CPW\GetSubPaths.cs" lang="CS" />
    /// </example>
    public sealed partial class Subpath
    {
        private List<PathPoint> _points;
        private bool _isClosed;
        private FillRule _fillRule;

        /// <summary>
        /// Adds shape of the subpath to a GraphicsPath object.
        /// </summary>
        /// <param name="graphicsPath">
        /// A <b>GraphicsPath</b> object where the subpath should be added.
        /// </param>
        /// <param name="width">
        /// Image width used to calculate subpath's coordinates.
        /// </param>
        /// <param name="height">
        /// Image height used to calculate subpath's coordinates.
        /// </param>
        internal void AddToGraphicsPath(GraphicsPath graphicsPath, int width, int height)
        {
            if (graphicsPath == null)
            {
                throw new ArgumentNullException("graphicsPath");
            }

            PathPoint[] path;
            // A closed subpath gets one extra slot that repeats the first point, so the loop below
            // also draws the closing segment.
            if (_isClosed)
            {
                ReadOnlyCollection<PathPoint> tempVar = _points.AsReadOnly();
                GC.KeepAlive(this);
                path = new PathPoint[tempVar.Count + 1];
            }
            else
            {
                ReadOnlyCollection<PathPoint> tempVar2 = _points.AsReadOnly();
                GC.KeepAlive(this);
                path = new PathPoint[tempVar2.Count];
            }

            ((IList<PathPoint>)_points).CopyTo(path, 0);

            if (_isClosed)
            {
                // For an empty closed subpath this copies slot 0 onto itself, and no segment is
                // drawn.
                path[path.Length - 1] = path[0];
            }

            // Stored coordinates are scaled by image size, X by width and Y by height. For
            // example, X 0.25 in an 800-wide image lands at 200.
            float resolution = height;
            float resolution2 = width;

            graphicsPath.StartFigure();
            // Each pass draws the segment that ends at point index, so n points give n-1 segments.
            // Zero or one point adds an empty figure.
            for (int index = 1; index < path.Length; index++)
            {
                // This is an exact type comparison, so a type derived from PathBezierPoint is
                // handled as a plain point.
                if (path[index - 1].GetType() == typeof(PathBezierPoint))
                {
                    PathBezierPoint point1 = (PathBezierPoint)path[index - 1];
                    if (path[index].GetType() == typeof(PathBezierPoint))
                    {
                        PathBezierPoint point2 = (PathBezierPoint)path[index];
                        graphicsPath.AddBezier(point1.Anchor.X * resolution2, point1.Anchor.Y * resolution, point1.LeavingControl.X * resolution2, point1.LeavingControl.Y * resolution, point2.PrecedingControl.X * resolution2, point2.PrecedingControl.Y * resolution, point2.Anchor.X * resolution2, point2.Anchor.Y * resolution);
                    }
                    else
                    {
                        PathPoint point2 = path[index];
                        // The plain end point doubles as its own control point, so the curve
                        // arrives straight at it.
                        graphicsPath.AddBezier(point1.Anchor.X * resolution2, point1.Anchor.Y * resolution, point1.LeavingControl.X * resolution2, point1.LeavingControl.Y * resolution, point2.Anchor.X * resolution2, point2.Anchor.Y * resolution, point2.Anchor.X * resolution2, point2.Anchor.Y * resolution);
                    }
                }
                else if (path[index].GetType() == typeof(PathBezierPoint))
                {
                    PathBezierPoint point2 = (PathBezierPoint)path[index];
                    // The same substitution applies at the start: the previous anchor serves as
                    // the leaving control.
                    graphicsPath.AddBezier(path[index - 1].Anchor.X * resolution2, path[index - 1].Anchor.Y * resolution, path[index - 1].Anchor.X * resolution2, path[index - 1].Anchor.Y * resolution, point2.PrecedingControl.X * resolution2, point2.PrecedingControl.Y * resolution, point2.Anchor.X * resolution2, point2.Anchor.Y * resolution);
                }
                else
                {
                    // Two plain points are joined by a straight line.
                    graphicsPath.AddLine(path[index - 1].Anchor.X * resolution2, path[index - 1].Anchor.Y * resolution, path[index].Anchor.X * resolution2, path[index].Anchor.Y * resolution);
                }
            }

            if (_isClosed)
            {
                // Marks the figure closed so GDI+ joins the ends with a line join rather than
                // caps.
                graphicsPath.CloseFigure();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// A flag determining if the subpath is a closed path.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }
        }

        /// <summary>
        /// The fill rule used to fill the interior of the subpath when its filling is enabled.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return _fillRule;
            }
        }

        /// <summary>
        /// Points of the subpath.
        /// </summary>
        public ReadOnlyCollection<PathPoint> Points
        {
            get
            {
                ReadOnlyCollection<PathPoint> tempVar = _points.AsReadOnly();
                GC.KeepAlive(this);
                return tempVar;
            }
        }
    }
}
