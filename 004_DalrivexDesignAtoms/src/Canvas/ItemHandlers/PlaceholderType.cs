/*
 * Three placeholder kinds: normal, stub or empty.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public enum PlaceholderType
    {
        Normal,
        Stub,
        Empty
    }
}
