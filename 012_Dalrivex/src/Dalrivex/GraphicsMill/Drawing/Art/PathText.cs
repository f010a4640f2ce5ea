namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    /// <summary>The settings one line of an artistic text is laid out with along its curve.</summary>
    public class PathText
    {
        /// <summary>Gets or sets whether the glyphs are stretched with the curve: lines off the reference radius widen or narrow with it.</summary>
        public bool Stretch { get; set; }

        /// <summary>Gets or sets the extra space between characters, in thousandths of an em.</summary>
        public double Tracking { get; set; }
    }
}
