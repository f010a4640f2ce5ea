/*
 * Builds a LineSegment from a start point given to the constructor and exactly one added end
 * point. Progress is tracked in _state, so Build is refused until the end is set.
 */
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders
{
    public class LineBuilder : ISegmentBuilder
    {
        private VectorF _start;
        private VectorF _end;

        private State _state;

        public LineBuilder(PathPoint start)
        {
            SetStart(start.ToVectorF());
        }

        public bool CanBuild => _state == State.EndSet;

        /// <summary>
        /// Only the first added point is accepted, as the end. Any further Add throws
        /// InvalidOperationException, so each builder yields one segment with fixed endpoints.
        /// </summary>
        public ISegmentBuilder Add(PathPoint point)
        {
            switch (_state)
            {
                case State.StartSet: SetEnd(point.ToVectorF()); return this;
                default: throw new InvalidOperationException();
            }
        }

        public Segment Build()
        {
            // Throws when no end point exists yet.
            if (CanBuild == false)
            {
                throw new InvalidOperationException();
            } 
            
            return new LineSegment(_start, _end);
        }

        private void SetStart(VectorF start)
        {
            _start = start;
            _state = State.StartSet;
        }

        private void SetEnd(VectorF end)
        {
            _end = end;
            _state = State.EndSet;
        }

        private enum State
        {
            StartSet,
            EndSet
        }
    }
}
