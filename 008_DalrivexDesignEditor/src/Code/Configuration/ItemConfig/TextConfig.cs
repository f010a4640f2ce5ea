/*
 * Extends the base text defaults with layout options for text blocks: line and character limits,
 * vertical orientation, wrapping, paragraph spacing, vertical alignment, overflow and shrink
 * behaviour, bend and warp.
 */
using System.Drawing;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes paragraph settings during parse notebook
    /// </summary>
    public class ParagraphSettingsConfig
    {
        public float? SpaceBefore;
        public float? SpaceAfter;
        public float? FirstLineIndent;
        public float? LeftIndent;
        public float? RightIndent;
    }

    /// <summary>
    /// Contains the typographic item properties.
    /// </summary>
    public class TextConfig : BaseTextItemConfig
    {
        public int? MaxLineCount;
        public int? MaxLineLength;
        public bool? IsVertical;
        /// <summary>
        /// TextRectangle, OverflowStrategy and TextShrinkMode are not nullable. When unset, they
        /// hold their type's default instead of null.
        /// </summary>
        public RectangleF TextRectangle;
        public float? WrappingMargin;
        public ParagraphSettingsConfig ParagraphSettings;
        public string VerticalAlignment;
        public uint? CharacterLimit;
        public OverflowStrategy OverflowStrategy;
        public ShrinkMode TextShrinkMode;
        public float? Bend;
        public bool? Warp;
    }
}
