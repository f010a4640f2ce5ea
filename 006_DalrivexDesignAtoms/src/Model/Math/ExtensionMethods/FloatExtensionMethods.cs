namespace Dalrivex.DesignAtoms.Model.Math.ExtensionMethods
{
    public static class FloatExtensionMethods
    {
        public static bool EqualsOfFloatNumbers(this double a, double b, double tolerance = Utils.DefaultTolerance)
        {
            return Utils.EqualsOfFloatNumbers(a, b, tolerance);
        }

        public static bool EqualsOfFloatNumbers(this float a, double b, double tolerance = Utils.DefaultTolerance)
        {
            return Utils.EqualsOfFloatNumbers(a, b, tolerance);
        }

        public static float ConvertPixelsToPoints(this float dpi, float pixels)
        {
            return Utils.ConvertPixelsToPoints(dpi, pixels);
        }

        public static float ConvertPointsToPixels(this float dpi, float points)
        {
            return Utils.ConvertPointsToPixels(dpi, points);
        }

        public static float ConvertPointsToPixelsFloat(this float dpi, float points)
        {
            return Utils.ConvertPointsToPixelsFloat(dpi, points);
        }

        public static double ConvertDegreeToRadian(this double angle)
        {
            return Utils.ConvertDegreeToRadian(angle);
        }

        public static double ConvertRadianToDegree(this double angle)
        {
            return angle * 180.0 / System.Math.PI;
        }
    }
}
