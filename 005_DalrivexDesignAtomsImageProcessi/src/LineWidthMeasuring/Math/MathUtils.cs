namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math
{
    public static class MathUtils
    {
        public static float Distance(IPointInt a, IPointInt b)
        {
            return Distance(a.X, a.Y, b.X, b.Y);
        }

        public static float Distance(float x1, float y1, float x2, float y2)
        {
            var dx = x2 - x1;
            var dy = y2 - y1;
            return (float)System.Math.Sqrt(dx * dx + dy * dy);
        }

        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
