/*
 * Holds one width measurement as a pair of integer pixel points. The length is their Euclidean
 * distance.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring
{
    public class Measurement
    {
        public Measurement(IPointInt origin, IPointInt end)
        {
            Origin = origin;
            End = end;
        }

        public IPointInt Origin { get; }

        public IPointInt End { get; }
        /// <summary>
        /// Computed on every access, not stored.
        /// </summary>
        public float Length => MathUtils.Distance(Origin, End);

        public override string ToString()
        {
            // Two decimals with the current culture's number format: (0,0)→(3,4) prints "5.00".
            return Length.ToString("N2");
        }
    }
}
