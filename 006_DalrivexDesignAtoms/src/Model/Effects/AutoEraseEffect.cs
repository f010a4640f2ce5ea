using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Makes the background of an image transparent: the colours picked at the points are erased.
    /// </summary>
    public class AutoEraseEffect : BaseImageEffect
    {
        public List<AutoErasePoint> Points { get; set; } = new List<AutoErasePoint>();
    }
}
