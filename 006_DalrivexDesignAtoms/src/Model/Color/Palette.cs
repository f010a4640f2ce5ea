using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// The colours of a product offered to the user, in order.
    /// </summary>
    public class Palette : List<Color>
    {
        public Palette Clone()
        {
            var clone = new Palette();
            clone.AddRange(this);
            return clone;
        }

        public override bool Equals(object obj)
        {
            return obj is Palette other && this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
