using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path
{
    public class CubicBezierSegment : Segment
    {
        public CubicBezierSegment(VectorF start, VectorF control1, VectorF control2, VectorF end) : base(start, end)
        {
            Control1 = control1;
            Control2 = control2;
        }

        public VectorF Control1 { get; }

        public VectorF Control2 { get; }

        /// <summary>
        /// B(t) = (1-t)³·P0 + 3(1-t)²t·P1 + 3(1-t)t²·P2 + t³·P3.
        /// </summary>
        public override VectorF GetPoint(float t)
        {
            var u = 1 - t;
            return Start * (u * u * u) + Control1 * (3 * u * u * t) + Control2 * (3 * u * t * t) + End * (t * t * t);
        }

        /// <summary>
        /// B'(t) = 3(1-t)²(P1-P0) + 6(1-t)t(P2-P1) + 3t²(P3-P2).
        /// </summary>
        public override VectorF GetTangent(float t)
        {
            var u = 1 - t;
            return (Control1 - Start) * (3 * u * u) + (Control2 - Control1) * (6 * u * t) + (End - Control2) * (3 * t * t);
        }
    }
}
