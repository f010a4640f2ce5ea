/*
 * State-specific handling of path points: Add consumes one PathPoint, and Build returns the
 * resulting segments.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States
{
    public interface IPathBuilderState
    {
        void Add(PathPoint point);

        IEnumerable<Segment> Build();
    }
}
