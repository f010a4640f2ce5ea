/*
 * A draw object with no content; it keeps the base's reusable default.
 */
namespace Dalrivex.DesignAtoms.Canvas
{
    internal class EmptyContentDrawObject : ContentDrawObject
    { }
}
