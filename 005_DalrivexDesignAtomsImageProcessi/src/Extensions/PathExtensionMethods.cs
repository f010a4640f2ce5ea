/*
 * Copies a Path without failing on null: null returns null, and otherwise a new Path is built from
 * the source.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.ImageProcessing.Extensions
{
    public static class PathExtensionMethods
    {
        public static Path Clone(this Path source)
        {
            return source is null ? null : new Path(source);
        } 
    }
}
