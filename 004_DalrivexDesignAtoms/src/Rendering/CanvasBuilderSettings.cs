/*
 * Mutable options bag with an optional resolution, flags for mockup, folding, crop and safety
 * lines, a rendering-type filter, the canvas type and a legacy-text switch. It holds no logic.
 */
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Rendering
{
    public class CanvasBuilderSettings
    {
        public float? Dpi { get; set; }

        public bool MockupEnabled { get; set; }

        public bool IncludeSpineAndFoldingLines { get; set; }

        public bool IncludeCropMarks { get; set; }

        public bool IncludeSafetyLines { get; set; }

        public RenderingType[] IncludeOnlyRenderingType { get; set; }

        public CanvasType CanvasType { get; set; }

        public bool ForceLegacyTextRendering { get; set; }
    }
}
