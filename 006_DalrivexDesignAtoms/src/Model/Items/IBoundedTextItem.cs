namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// A text item laid out in paragraphs inside a bounding shape.
    /// </summary>
    public interface IBoundedTextItem
    {
        ParagraphSettings ParagraphSettings { get; set; }

        FirstBaselineOffset FirstBaselineOffset { get; set; }

        float FirstBaselineMinOffset { get; set; }
    }
}
