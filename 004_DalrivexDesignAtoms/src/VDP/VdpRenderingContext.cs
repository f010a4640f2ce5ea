/*
 * Carries one settable integer, DataIndex, which starts at zero and is not checked.
 */
using Dalrivex.DesignAtoms.Rendering;

namespace Dalrivex.DesignAtoms.VDP
{
    public class VdpRenderingContext
    {
        public int DataIndex { get; set; }
    }
}
