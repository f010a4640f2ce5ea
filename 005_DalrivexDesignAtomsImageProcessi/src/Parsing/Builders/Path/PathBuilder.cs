/*
 * Builds a segment list through swappable state objects. It starts in InitialState and hands every
 * Add and Build to the current State. It also passes itself as the context through which states
 * replace State and reach the shared segment list.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path.States;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders.Path
{
    public class PathBuilder : IPathBuilder, IPathBuilderContext
    {
        private readonly List<Segment> _path;

        public PathBuilder()
        {
            _path = new List<Segment>();
            State = new InitialState(this);
        }

        public IPathBuilderState State { get; set; }
        public List<Segment> Path 
        {
            get { return _path; }
        }

        public IPathBuilder Add(PathPoint point)
        {
            State.Add(point);
            return this;
        }

        public IEnumerable<Segment> Build()
        {
            return State.Build();
        }
    }
}
