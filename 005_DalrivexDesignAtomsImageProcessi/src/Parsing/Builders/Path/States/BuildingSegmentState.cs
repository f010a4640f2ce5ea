/*
 * Gathers the points of one segment. The first point's type picks a line, quadratic or cubic
 * Bézier builder, seeded with the segment's start point. Once that builder reports it can build,
 * the segment is appended to the context's path. The context then moves to LookingForSegmentState,
 * with that point as the next segment's start.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States;

public class BuildingSegmentState : BuildingSubpathState
{
    /// <summary>
    /// A point type missing from this table, such as Start or End, makes the indexer lookup throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly IReadOnlyDictionary<PathPointType, Func<PathPoint, ISegmentBuilder>> _segmentBuilders =
        new Dictionary<PathPointType, Func<PathPoint, ISegmentBuilder>>
        {
            [PathPointType.Line] = startPoint => new LineBuilder(startPoint),
            [PathPointType.Bezier2] = startPoint => new QuadraticBezierBuilder(startPoint),
            [PathPointType.Bezier3] = startPoint => new CubicBezierBuilder(startPoint),
        };
    
    private ISegmentBuilder _segmentBuilder;

    public BuildingSegmentState(IPathBuilderContext context,
                                PathPoint subpathStart,
                                PathPoint segmentStart) : base(context, subpathStart, segmentStart)
    {
    }

    public override void Add(PathPoint point)
    {
        // Only the first point chooses the builder; later points go to the same builder whatever
        // their type.
        if (_segmentBuilder == null)
        {
            _segmentBuilder = _segmentBuilders[point.Type].Invoke(_segmentStart);
        }

        _segmentBuilder.Add(point);
        TryBuildSegment(point);
    }

    private void TryBuildSegment(PathPoint segmentEnd)
    {
        if (_segmentBuilder.CanBuild)
        {
            _context.Path.Add(_segmentBuilder.Build());
            _context.State = new LookingForSegmentState(_context, _subpathStart, segmentEnd);
        }
    }
}
