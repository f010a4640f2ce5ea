/*
 * Measures path segment lengths for the line-width tools. Straight lines are measured directly.
 * Quadratic and cubic Bézier curves are rebuilt as single-segment GraphicsMill paths and measured
 * by the library. Any other segment type, including null, ends in NotSupportedException.
 */
using System;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    public class GmPathSegmentMeasurer : IPathSegmentMeasurer
    {
        public float MeasureLength(Segment segment)
        {
            // Lines need no path: the length is the distance between the endpoints, so (0,0)→(3,4)
            // gives 5.
            if (segment is LineSegment line)
            {
                return (line.End - line.Start).Magnitude;
            }

            // Only curves reach this point; ToGmPath rejects everything else.
            return ToGmPath(segment).GetLength();
        }

        private Dalrivex.GraphicsMill.AdvancedDrawing.Path ToGmPath(Segment segment)
        {
            var path = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            
            if (segment is QuadraticBezierSegment quadraticBezier)
            {
                AddQuadraticBezierToPath(path, quadraticBezier);
            }
            else if (segment is CubicBezierSegment cubicBezier)
            {
                AddCubicBezierToPath(path, cubicBezier);
            }
            else
            {
                // A null segment also lands here, since every type test fails for null, and the
                // null-conditional keeps the message from throwing.
                throw new NotSupportedException($"Could not convert segment of type {segment?.GetType()} to GraphicsMill Path");
            }

            return path;
        }

        private void AddCubicBezierToPath(Dalrivex.GraphicsMill.AdvancedDrawing.Path path, CubicBezierSegment cubicBezier)
        {
            VectorF start = cubicBezier.Start;
            VectorF control1 = cubicBezier.Control1;
            VectorF control2 = cubicBezier.Control2;
            VectorF end = cubicBezier.End;

            // MoveTo makes the curve start at the segment's own start point, not at the path
            // origin, so the length covers just this segment.
            path.MoveTo(start.X, start.Y);
            path.CurveTo(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
        }

        private void AddQuadraticBezierToPath(Dalrivex.GraphicsMill.AdvancedDrawing.Path path, QuadraticBezierSegment quadraticBezier)
        {
            VectorF start = quadraticBezier.Start;
            VectorF control = quadraticBezier.Control;
            VectorF end = quadraticBezier.End;
            
            path.MoveTo(start.X, start.Y);
            // The two-point CurveTo overload takes one control point, matching the quadratic
            // curve.
            path.CurveTo(control.X, control.Y, end.X, end.Y);
        }
    }
}
