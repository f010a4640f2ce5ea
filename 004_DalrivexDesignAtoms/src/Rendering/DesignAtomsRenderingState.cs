/*
 * Declares an empty rendering-state class whose constructor takes no arguments and sets nothing.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignAtoms.ImageProcessing;

namespace Dalrivex.DesignAtoms.Rendering
{
    public class DesignAtomsRenderingState
    {
        public DesignAtomsRenderingState()
        {
        }
    }
}
