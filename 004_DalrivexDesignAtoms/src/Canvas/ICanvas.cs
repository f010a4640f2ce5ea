using System;
using System.Collections.Generic;
using System.Drawing;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.GraphicsMill;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// Design surface: layers of item handlers on a workspace of a given size, with the
    /// resolution, zoom and colour profiles it renders with.
    /// </summary>
    public interface ICanvas
    {
        /// <summary>
        /// The canvas state as JSON; setting an empty string keeps the current state.
        /// </summary>
        string Data { get; set; }

        LayerCollection Layers { get; }

        float WorkspaceWidth { get; set; }

        float WorkspaceHeight { get; set; }

        float ScreenXDpi { get; set; }

        float? TargetDpi { get; set; }

        float Zoom { get; set; }

        /// <summary>
        /// Bounds the text handlers keep font sizes and leading within; null leaves them open.
        /// </summary>
        float? MinFontSize { get; set; }

        float? MaxFontSize { get; set; }

        float? MinLeading { get; set; }

        float? MaxLeading { get; set; }

        ColorProfile RgbColorProfile { get; set; }

        ColorProfile CmykColorProfile { get; set; }

        ColorProfile GrayscaleColorProfile { get; set; }

        IEnumerable<ImageItemHandler> GetImageItemHandlers();

        /// <summary>
        /// Renders the workspace, or the given bounds of it, to a bitmap.
        /// </summary>
        GraphicsMill.Bitmap RenderWorkspace(
            RenderingContext renderingContext,
            float dpi,
            ColorSpace destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            GraphicsMill.Color backgroundColor = null,
            bool isPreview = false,
            WorkspaceTransformParams workspaceTransformParams = null,
            bool isSingleColorTargetContainer = false);

        /// <summary>
        /// Renders the workspace, or the given bounds of it, into a pipeline writer.
        /// </summary>
        void RenderWorkspace(
            RenderingContext renderingContext,
            GraphicsMill.PipelineElement writer,
            float dpi,
            ColorSpace destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            GraphicsMill.Color backgroundColor = null,
            bool isPreview = false,
            WorkspaceTransformParams workspaceTransformParams = null,
            Tuple<string, RectangleF>[] pdfBoxes = null,
            bool isPdfRenderDeviceProfileEnabled = false);
    }
}
