/*
 * Paragraph alignment modes; LeftAlign is 0, and the two binding-side modes are 7 and 8.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum Justification
    {
        LeftAlign = 0,
        CenterAlign = 1,
        RightAlign = 2,
        LeftJustified = 3,
        CenterJustified = 4,
        RightJustified = 5,
        FullyJustified = 6,
        ToBindingSide = 7,
        AwayFromBindingSide = 8
    }
}
