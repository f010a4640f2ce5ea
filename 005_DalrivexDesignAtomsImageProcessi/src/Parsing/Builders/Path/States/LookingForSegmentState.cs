/*
 * Waits between segments. A Start point begins a new subpath, and an End point closes the current
 * one. Any other point hands control to a new BuildingSegmentState.
 */
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States;

public class LookingForSegmentState : BuildingSubpathState
{
    public LookingForSegmentState(IPathBuilderContext context,
                                  PathPoint subpathStart,
                                  PathPoint segmentStart) : base(context, subpathStart, segmentStart)
    {   
    }

    public override void Add(PathPoint point)
    {
        if (point.Type == PathPointType.Start)
        {
            BeginSubpath(point);
            return;
        }

        if (point.Type == PathPointType.End)
        {
            CloseSubpath();
            return;
        }

        _context.State = new BuildingSegmentState(_context, _subpathStart, _segmentStart);
        // The point is forwarded to the new state so the segment's first point isn't lost; that
        // state, not this one, consumes it.
        _context.State.Add(point);
    }

    private void BeginSubpath(PathPoint point)
    {
        _subpathStart = point;
        _segmentStart = point;
    }

    private void CloseSubpath()
    {
        var vertex1 = _segmentStart.ToVectorF();
        var vertex2 = _subpathStart.ToVectorF();
        // A closing line is added only when the last segment ended away from the subpath start,
        // which avoids a zero-length segment.
        if (!vertex1.Equals(vertex2))
        {
            _context.Path.Add(new LineSegment(vertex1, vertex2));
        }
    }
}
