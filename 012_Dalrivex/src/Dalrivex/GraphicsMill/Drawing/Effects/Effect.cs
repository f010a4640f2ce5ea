using NativeLayouts;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Effects {
    /// <summary>
    /// Base class for all layer effects.
    /// </summary>
    /// <remarks>
    /// Layer effects are set of visual effects which can be applied to the layer and change
    /// the layer appearance.    
    /// </remarks>
    public abstract class Effect {
        /// <summary>
        /// Each effect supplies its own native description; the parameter is not read in this
        /// declaration.
        /// </summary>
        internal unsafe virtual NativeEffectHandle* GetIfwEffect(NativeEffectHandle* unused)
        {
            // The engine block refers to this effect; the renderer reads the effect itself.
            ImagingFramework.Blocks.Set(unused, this);
            return unused;
        }
    }
}
