namespace Dalrivex.DesignAtoms.Rendering
{
    using System.Drawing;

    using Dalrivex.DesignAtoms.Canvas;
    using Dalrivex.DesignAtoms.ColorManagement;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.GraphicsMill;

    /// <summary>
    /// Renders a built canvas either into a new bitmap or into a pipeline element. A null
    /// destination colour space leaves the choice of output space to the implementation. A null
    /// bounds renders the whole canvas.
    /// </summary>
    public interface ICanvasRenderer
    {
        /// <summary>
        /// Renders the specified canvas to a newly created Bitmap.
        /// </summary>
        /// <param name="renderingContext">Context of rendering process.</param>
        /// <param name="canvas">A <see cref="ICanvas"/> instance.</param>
        /// <param name="bounds">Defines object geometry.</param>
        /// <param name="dpi">Defines rendering resolution.</param>
        GraphicsMill.Bitmap Render(
            RenderingContext renderingContext,
            ICanvas canvas,
            float dpi,
            GraphicsMill.Color backgroundColor,
            Model.Color.ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            WorkspaceTransformParams workspaceTransformParams = null);

        /// <summary>
        /// Renders the specified canvas to a PipelineElement.
        /// </summary>
        /// <param name="renderingContext">Context of rendering process.</param>
        /// <param name="writer">An intermediate pipeline element to which the resulting BitmapImage is written.</param>
        /// <param name="canvas">A <see cref="ICanvas"/> instance.</param>
        /// <param name="dpi">Defines rendering resolution.</param>
        /// <param name="bounds">Defines object geometry.</param>
        void Render(
            RenderingContext renderingContext,
            PipelineElement writer,
            ICanvas canvas,
            float dpi,
            GraphicsMill.Color backgroundColor,
            Model.Color.ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            bool isPreview = false,
            bool isSingleColorTargetContainer = false,
            WorkspaceTransformParams workspaceTransformParams = null,
            System.Tuple<string, RectangleF>[] pdfBoxes = null,
            bool isPdfRenderDeviceProfileEnabled = false);
    }
}
