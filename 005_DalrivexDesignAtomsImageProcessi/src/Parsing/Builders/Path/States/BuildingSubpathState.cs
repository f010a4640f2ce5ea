/*
 * Abstract base for active states that remember two points passed to the constructor: where the
 * current subpath began and where the current segment began.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States
{
    public abstract class BuildingSubpathState : ActiveState
    {
        protected PathPoint _subpathStart;
        protected PathPoint _segmentStart;

        protected BuildingSubpathState(IPathBuilderContext context, PathPoint subpathStart, PathPoint segmentStart) : base(context)
        {
            _subpathStart = subpathStart;
            _segmentStart = segmentStart;
        }
    }
}
