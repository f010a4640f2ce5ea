using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// Compares floats with the model's tolerance.
    /// </summary>
    public class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float x, float y)
        {
            return Utils.EqualsOfFloatNumbers(x, y);
        }

        public int GetHashCode(float obj)
        {
            return 0;
        }
    }
}
