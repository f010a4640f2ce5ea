using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Path
{
    /// <summary>
    /// One piece of a path, parameterised by t from 0 (Start) to 1 (End).
    /// </summary>
    public abstract class Segment
    {
        protected Segment(VectorF start, VectorF end)
        {
            Start = start;
            End = end;
        }

        public VectorF Start { get; }

        public VectorF End { get; }

        /// <summary>
        /// The point at parameter t.
        /// </summary>
        public abstract VectorF GetPoint(float t);

        /// <summary>
        /// The derivative (direction of travel) at parameter t; not normalised.
        /// </summary>
        public abstract VectorF GetTangent(float t);
    }
}
