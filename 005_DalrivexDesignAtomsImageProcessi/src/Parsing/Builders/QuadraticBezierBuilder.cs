/*
 * Collects the three points of a quadratic Bézier curve and builds a QuadraticBezierSegment. The
 * start comes from the constructor, and successive Add calls set the control point and then the
 * end, each advancing _state.
 */
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders
{
    public class QuadraticBezierBuilder : ISegmentBuilder
    {
        private VectorF _start;
        private VectorF _control;
        private VectorF _end;

        private State _state;

        public QuadraticBezierBuilder(PathPoint start)
        {
            SetStart(start.ToVectorF());
        }

        public bool CanBuild => _state == State.EndSet;

        /// <summary>
        /// Returns this for chaining. Example: start (0,0), Add (2,4) sets the control, Add (4,0)
        /// sets the end and CanBuild becomes true; a third Add throws.
        /// </summary>
        public ISegmentBuilder Add(PathPoint point)
        {
            switch (_state)
            {
                case State.StartSet:
                    SetControl(point.ToVectorF());
                    return this;
                case State.ControlSet:
                    SetEnd(point.ToVectorF());
                    return this;
                default:
                    throw new InvalidOperationException();
            }
        }

        public Segment Build()
        {
            // Refuses to build until both the control point and the end point are set.
            if (!CanBuild)
            {
                throw new InvalidOperationException();
            }

            return new QuadraticBezierSegment(_start, _control, _end);
        }

        private void SetStart(VectorF start)
        {
            _start = start;
            _state = State.StartSet;
        }

        private void SetControl(VectorF control)
        {
            _control = control;
            _state = State.ControlSet;
        }

        private void SetEnd(VectorF end)
        {
            _end = end;
            _state = State.EndSet;
        }

        /// <summary>
        /// Each value names the last point stored.
        /// </summary>
        private enum State
        {
            StartSet,
            ControlSet,
            EndSet
        }
    }
}
