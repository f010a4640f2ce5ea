namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Paragraph layout of bounded text: indents and spacing in points, direction, alignment of
    /// justified lines and the word spacing justification aims at.
    /// </summary>
    public class ParagraphSettings
    {
        public float FirstLineIndent { get; set; }

        public float LeftIndent { get; set; }

        public float RightIndent { get; set; }

        public float SpaceBefore { get; set; }

        public float SpaceAfter { get; set; }

        public ParagraphDirection Direction { get; set; }

        public TextAlignment Justification { get; set; }

        public float DesiredWordSpacing { get; set; }

        /// <summary>
        /// Lets the lines of a paragraph overlap when the leading is smaller than the text.
        /// </summary>
        public bool OverlapLines { get; set; }
    }
}
