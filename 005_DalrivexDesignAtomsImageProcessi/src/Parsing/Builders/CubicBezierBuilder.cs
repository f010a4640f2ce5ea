/*
 * Collects the four points of a cubic Bézier curve one at a time and builds a CubicBezierSegment
 * from them. The constructor takes the start point, and each Add stores the next point as first
 * control, second control, then end, advancing _state. Build works only once the end is set.
 */
using Dalrivex.DesignAtoms.ImageProcessing.Extensions;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.Parsing.Builders
{
    public class CubicBezierBuilder : ISegmentBuilder
    {
        private VectorF _start;
        private VectorF _control1;
        private VectorF _control2;
        private VectorF _end;

        private State _state;

        public CubicBezierBuilder(PathPoint start)
        {
            SetStart(start.ToVectorF());
        }

        public bool CanBuild => _state == State.EndSet;

        /// <summary>
        /// Returns this so calls can chain. Example: start (0,0), then Add (1,2), (3,2), (4,0)
        /// reaches EndSet; a further point throws InvalidOperationException.
        /// </summary>
        public ISegmentBuilder Add(PathPoint point)
        {
            switch (_state)
            {
                case State.StartSet: 
                    SetControl1(point.ToVectorF());
                    return this;
                case State.Control1Set:
                    SetControl2(point.ToVectorF());
                    return this;
                case State.Control2Set:
                    SetEnd(point.ToVectorF());
                    return this;
                default:
                    throw new InvalidOperationException();
            }
        }

        public Segment Build()
        {
            // Calling Build with fewer than three added points throws, rather than yielding a
            // segment with default-valued coordinates.
            if (!CanBuild)
            {
                throw new InvalidOperationException();
            }

            return new CubicBezierSegment(_start, _control1, _control2, _end);
        }

        private void SetStart(VectorF start)
        {
            _start = start;
            _state = State.StartSet;
        }

        private void SetControl1(VectorF control1)
        {
            _control1 = control1;
            _state = State.Control1Set;
        }

        private void SetControl2(VectorF control2)
        {
            _control2 = control2;
            _state = State.Control2Set;
        }

        private void SetEnd(VectorF end)
        {
            _end = end;
            _state = State.EndSet;
        }

        /// <summary>
        /// Each state names the last point stored, and their order drives the switch in Add.
        /// </summary>
        private enum State
        {
            StartSet,
            Control1Set,
            Control2Set,
            EndSet
        }
    }
}
