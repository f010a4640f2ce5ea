using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using Color = Dalrivex.GraphicsMill.Color;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// Draws an <see cref="Dalrivex.GraphicsMill.AdvancedDrawing.GraphicsContainer"/> on <see cref="Dalrivex.GraphicsMill.AdvancedDrawing.Graphics"/> object.
    /// Prepares the GraphicsContainer for rendering on given graphics using <see cref="GraphicsContainerItemsProcessor"/>.
    /// <see cref="GraphicsContainerDrawer"/> instance can be reused for drawing multiple containers with the same color-rendering settings.
    /// </summary>
    public class GraphicsContainerDrawer
    {
        private readonly IColorManagement _colorManagement;
        private readonly bool _pdfRenderDeviceProfileEnabled;
        private readonly float _opacity;
        private readonly IRenderingColorSettings _colorSettings;
        private readonly PixelFormat? _destinationPixelFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsContainerDrawer"/> Class.
        /// </summary>
        /// <param name="colorManagement">Instance of <see cref="IColorManagement"/> for making color transformations.</param>
        /// <param name="pdfRenderDeviceProfileEnabled">Indicates whether device profiles conversion is enabled for the items of the container.</param>
        /// <param name="opacity">Opacity of drawing. The value must be in the range from 0 to 1.</param>
        /// <param name="colorSettings">Device-dependent profiles that are used to render RGB images and RGB colors to CMYK, and CMYK images and CMYK colors to RGB.</param>
        /// <param name="destinationPixelFormat">Output color format.</param>
        public GraphicsContainerDrawer(
            IColorManagement colorManagement,
            bool pdfRenderDeviceProfileEnabled,
            float opacity,
            IRenderingColorSettings colorSettings,
            PixelFormat? destinationPixelFormat)
        {
            _pdfRenderDeviceProfileEnabled = pdfRenderDeviceProfileEnabled;
            _colorManagement = colorManagement;
            _opacity = opacity;
            _colorSettings = colorSettings;
            _destinationPixelFormat = destinationPixelFormat;
        }

        /// <summary>
        /// Draws GraphicsContainer on given <see cref="Graphics"/> object.
        /// </summary>
        /// <param name="graphics">Graphics object that will be used to draw given container.</param>
        /// <param name="container"> The <see cref="GraphicsContainer"/> that should be drawn on given <see cref="Graphics"/> object.</param>
        /// <param name="overprint">Indicates whether overprint is enabled while the container is drawn.</param>
        /// <param name="isSingleColorTargetContainer">Indicates whether the container is drawn as a single color target.</param>
        /// <param name="singleTargetColor"> An optional color to be used for drawing the target.</param>
        public void DrawGraphicsContainer(Graphics graphics, GraphicsContainer container, bool overprint = false, bool isSingleColorTargetContainer = false, Color singleTargetColor = null)
        {
            // A new processor per call applies opacity, device-profile and single-colour settings
            // to the container items before drawing, so the container is changed in place.
            var graphicsContainerItemsProcessor = new GraphicsContainerItemsProcessor(_opacity, _pdfRenderDeviceProfileEnabled, false, _colorManagement, _colorSettings, _destinationPixelFormat, isSingleColorTargetContainer, singleTargetColor);
            graphicsContainerItemsProcessor.ProcessContainerItems(container);
            // Overprint is set just for this draw and reset after it, so later drawing on the same
            // graphics is not overprinted.
            graphics.Overprint = overprint;
            graphics.DrawContainer(container, 0f, 0f);
            graphics.Overprint = false;
        }
    }
}
