/*
 * Context shared with path-builder states: a replaceable current IPathBuilderState and the mutable
 * list of segments built so far.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path
{
    public interface IPathBuilderContext
    {
        IPathBuilderState State { get; set; }

        List<Segment> Path { get; }
    }
}
