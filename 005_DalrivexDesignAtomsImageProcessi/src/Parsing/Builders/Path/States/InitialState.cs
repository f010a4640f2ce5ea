/*
 * Ignores every point until one of type Start arrives, then sets the context's State to a
 * LookingForSegmentState whose subpath start and segment start are both that point.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States
{
    public class InitialState : ActiveState
    {
        public InitialState(IPathBuilderContext context) : base(context)
        {
        }

        public override void Add(PathPoint point)
        {
            if (point.Type == PathPointType.Start)
            {
                _context.State = new LookingForSegmentState(_context, point, point);
            }
        }
    }
}
