using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path
{
    public class LineSegment : Segment
    {
        public LineSegment(VectorF start, VectorF end) : base(start, end)
        {
        }

        public override VectorF GetPoint(float t)
        {
            return Start + (End - Start) * t;
        }

        public override VectorF GetTangent(float t)
        {
            return End - Start;
        }
    }
}
