/*
 * Copies a Pen without failing on null: null returns null, and otherwise a new Pen is built from
 * the original.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Extensions
{
    public static class PenExtensionMethods
    {
        public static Pen Clone(this Pen pen)
        {
            return pen is null ? null : new Pen(pen);
        }
    }
}
