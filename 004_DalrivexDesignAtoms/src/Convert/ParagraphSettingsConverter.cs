/*
 * Builds model paragraph settings from an IDML paragraph, copying indents and spacing as they are
 * and converting justification with JustificationConverter. That converter throws on an unmapped
 * IDML value.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Convert;

public static class ParagraphSettingsConverter
{
    public static ParagraphSettings ConvertFromIdml(Dalrivex.GraphicsMill.Codecs.Idml.Paragraph paragraph)
    {
        return new ParagraphSettings
        {
            FirstLineIndent = paragraph.FirstLineIndent,
            LeftIndent = paragraph.LeftIndent,
            RightIndent = paragraph.RightIndent,
            SpaceBefore = paragraph.SpaceBefore,
            SpaceAfter = paragraph.SpaceAfter,
            Justification = JustificationConverter.ConvertJustificationFromIdml(paragraph.Justification),
        };
    }
}
