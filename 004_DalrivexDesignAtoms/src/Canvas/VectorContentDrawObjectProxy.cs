/*
 * Shares the source's container, flag and params, is always reusable, and its empty Dispose leaves
 * the container to the original.
 */
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.Canvas
{
    internal class VectorContentDrawObjectProxy : VectorContentDrawObject
    {
        public VectorContentDrawObjectProxy(VectorContentDrawObject source)
            : base(source.Container, source.IsPreprocessed, true, source.ImageParams)
        { }

        public override void Dispose()
        { }
    }
}
