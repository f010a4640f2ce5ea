/*
 * Enum of four content roles, with NotContent as its zero value.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public enum ContentType
    {
        NotContent,
        PlaceholderContent,
        TopFrame,
        BottomFrame
    }
}
