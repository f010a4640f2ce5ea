/*
 * Builder that takes PathPoints one at a time and reports through CanBuild whether Build can
 * produce a Segment. Add returns the builder to continue with.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders
{
    public interface ISegmentBuilder
    {
        bool CanBuild { get; }

        Segment Build();

        ISegmentBuilder Add(PathPoint point);
    }
}
