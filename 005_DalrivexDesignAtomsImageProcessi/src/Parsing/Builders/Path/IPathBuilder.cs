/*
 * Chainable builder that collects PathPoints through Add and turns them into a segment sequence
 * with Build.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path
{
    public interface IPathBuilder
    {
        IPathBuilder Add(PathPoint point);

        IEnumerable<Segment> Build();
    }
}
