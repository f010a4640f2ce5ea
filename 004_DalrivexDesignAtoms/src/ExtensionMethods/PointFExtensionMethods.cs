/*
 * Adds two points component-wise, returning a new PointF.
 */
using System.Drawing;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class PointFExtensionMethods
    {
        public static PointF Add(this PointF point, PointF other)
        {
            return new PointF(point.X + other.X, point.Y + other.Y);
        }
    }
}
