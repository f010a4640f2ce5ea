/*
 * Base for path-builder states that still accept points; Build hands the shared context a finished
 * state and returns the segments gathered in its path.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States;

public abstract class ActiveState : IPathBuilderState
{
    protected readonly IPathBuilderContext _context;

    public abstract void Add(PathPoint point);
    
    public IEnumerable<Segment> Build()
    {
        // The state is swapped before the path is returned, so later calls through the context
        // reach the finished state rather than this one.
        _context.State = new FinishedState();
        return _context.Path;
    }
    
    protected ActiveState(IPathBuilderContext context)
    {
        _context = context;
    }
}
