/*
 * Wraps the library's round text so each line's path text gets a warp switch and the inherited
 * tracking value. Every constructor passes its arguments unchanged to the matching base
 * constructor. The only added behaviour is in the per-line path setup, which runs before the base
 * class's own setup. Warp must therefore be set before that setup runs for it to take effect.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    using Dalrivex.GraphicsMill.AdvancedDrawing;
    using Dalrivex.GraphicsMill.AdvancedDrawing.Art;
    using PointF = System.Drawing.PointF;

    internal class RoundTextExt : RoundText
    {
        /// <summary>
        /// Copied into PathText.Stretch for every line. It is false unless set.
        /// </summary>
        public bool Warp { get; set; }

        /// <summary>
        /// Each overload forwards its arguments unchanged to the same base signature and adds no
        /// state.
        /// </summary>
        public RoundTextExt(string text, Font font, Brush color, float x, float y, float bend)
            : base(text, font, color, x, y, bend)
        {
        }

        public RoundTextExt(string text, Font font, Brush color, PointF center, float bend)
            : base(text, font, color, center, bend)
        {
        }

        public RoundTextExt(string text, Font font, Brush color, float x, float y)
            : base(text, font, color, x, y)
        {
        }

        public RoundTextExt(string text, Font font, Brush color, PointF center)
            : base(text, font, color, center)
        {
        }

        public RoundTextExt(string text, Font font, Brush color)
            : base(text, font, color)
        {
        }

        public RoundTextExt(string text, Font font, float x, float y, float bend)
            : base(text, font, x, y, bend)
        {
        }

        public RoundTextExt(string text, Font font, PointF center, float bend)
            : base(text, font, center, bend)
        {
        }

        public RoundTextExt(string text, Font font, float x, float y)
            : base(text, font, x, y)
        {
        }

        public RoundTextExt(string text, Font font, PointF center)
            : base(text, font, center)
        {
        }

        public RoundTextExt(string text, Font font)
            : base(text, font)
        {
        }

        /// <summary>
        /// Sets Stretch and Tracking on the line's PathText first, then hands the rest of the setup
        /// and the return value to the base class.
        /// </summary>
        protected override bool InitPathText(PathText text, int lineIndex, StringMeasure stringMeasure)
        {
            text.Stretch = Warp;
            text.Tracking = Tracking;

            return base.InitPathText(text, lineIndex, stringMeasure);
        }
    }
}
