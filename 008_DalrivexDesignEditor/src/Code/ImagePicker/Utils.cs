using System;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public static class Utils
    {
        /// <summary>
        /// True when the numbers differ by less than epsilon.
        /// </summary>
        public static bool EqualsOfFloatNumbers(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) < epsilon;
        }
    }
}
