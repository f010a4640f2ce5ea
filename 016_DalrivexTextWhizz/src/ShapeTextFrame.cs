using System.Drawing.Drawing2D;

namespace Dalrivex.TextWhizz
{
    /// <summary>A frame text flows into: its outline in pixels and how lines are placed in it.</summary>
    public class ShapeTextFrame
    {
        /// <summary>Gets or sets the outline of the frame; lines are laid out across its bounds.</summary>
        public GraphicsPath Path { get; set; }

        /// <summary>Gets or sets what the distance from the top to the first baseline is measured by.</summary>
        public FirstBaselineOffset FirstBaselineOffset { get; set; }

        /// <summary>Gets or sets the least distance from the top to the first baseline, in points.</summary>
        public float FirstBaselineMinOffset { get; set; }

        public VerticalAlignment verticalAlignment;

        public CopyFittingMode copyFittingMode;

        public AutoSizeMode autoSizeMode;

        public AutoSizeAnchor autoSizeAnchor;

        public TextOrientation textOrientation;
    }
}
