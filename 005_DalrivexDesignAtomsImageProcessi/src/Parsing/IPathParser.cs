/*
 * Contract that converts a GraphicsMill Path into a sequence of Segment objects.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing
{
    public interface IPathParser
    {
        IEnumerable<Segment> FromGmPath(Path path);
    }
}
