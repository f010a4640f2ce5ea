using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path
{
    public class QuadraticBezierSegment : Segment
    {
        public QuadraticBezierSegment(VectorF start, VectorF control, VectorF end) : base(start, end)
        {
            Control = control;
        }

        public VectorF Control { get; }

        /// <summary>
        /// B(t) = (1-t)²·P0 + 2(1-t)t·P1 + t²·P2.
        /// </summary>
        public override VectorF GetPoint(float t)
        {
            var u = 1 - t;
            return Start * (u * u) + Control * (2 * u * t) + End * (t * t);
        }

        /// <summary>
        /// B'(t) = 2(1-t)(P1-P0) + 2t(P2-P1).
        /// </summary>
        public override VectorF GetTangent(float t)
        {
            return (Control - Start) * (2 * (1 - t)) + (End - Control) * (2 * t);
        }
    }
}
