using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// Counts points as equal when both coordinates differ by less than the tolerance.
    /// </summary>
    public class PointFEqualityComparer : IEqualityComparer<System.Drawing.PointF>
    {
        private readonly double _tolerance;

        public PointFEqualityComparer(double tolerance = Utils.DefaultTolerance)
        {
            _tolerance = tolerance;
        }

        public bool Equals(System.Drawing.PointF x, System.Drawing.PointF y)
        {
            return Utils.EqualsOfPointF(x, y, _tolerance);
        }

        public int GetHashCode(System.Drawing.PointF point)
        {
            // Points within the tolerance must hash alike, so no coordinate takes part.
            return 0;
        }
    }
}
