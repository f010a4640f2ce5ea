using System.Drawing.Drawing2D;

namespace Dalrivex.TextWhizz
{
    /// <summary>A baseline curve text is set along, and the part of it the text takes.</summary>
    public class PathTextSettings
    {
        /// <summary>Gets or sets the curve the baseline follows, in pixels.</summary>
        public GraphicsPath Baseline { get; set; }

        /// <summary>Gets or sets where the text's part of the curve begins, as a fraction of its length.</summary>
        public float Start { get; set; }

        /// <summary>Gets or sets where the text's part of the curve ends, as a fraction of its length.</summary>
        public float End { get; set; } = 1f;

        public CopyFittingMode copyFittingMode;
    }
}
