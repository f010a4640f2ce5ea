/*
 * Holds a vector GraphicsContainer with its image params and a preprocessed flag; unlike the base
 * default, the caller sets reusability.
 */
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.Canvas
{
    internal class VectorContentDrawObject : ContentDrawObject
    {
        public bool IsPreprocessed { get; }

        public GraphicsContainer Container { get; }

        public IImageParams ImageParams { get; }

        public VectorContentDrawObject(
            GraphicsContainer container,
            bool isPreprocessed,
            bool isReUsable,
            IImageParams imageParams)
        {
            Container = container;
            Reusable = isReUsable;
            IsPreprocessed = isPreprocessed;
            ImageParams = imageParams;
        }

        public override void Dispose()
        {
            // Disposes the container, which proxies made from this object share.
            Container.Dispose();

            base.Dispose();
        }
    }
}
