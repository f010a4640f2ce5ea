using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// Orders floats, counting numbers within the model's tolerance as equal.
    /// </summary>
    public class FloatComparer : IComparer<float>
    {
        public int Compare(float x, float y)
        {
            return Utils.EqualsOfFloatNumbers(x, y) ? 0 : x.CompareTo(y);
        }
    }
}
