/*
 * Holds a design canvas's state: layers, workspace size, DPI, font and leading limits, zoom, tags
 * and color profiles. The Data string moves that state through JsonSerializer using a CanvasData
 * snapshot. Serialize and Deserialize use the archive serializer on streams instead. Both
 * RenderWorkspace overloads fill in a no-flip, no-rotation transform when none is given, then pass
 * the canvas to a renderer that CreateCanvasRenderer builds for each call. The handler lookups
 * walk every layer's handlers in layer order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.ColorManagement;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignAtoms.Canvas
{
    public class Canvas : ICanvas
    {
        /// <summary>
        /// Both serializers get the file cache and logger passed to the constructor; this one backs
        /// Serialize and Deserialize, while _jsonSerializer backs Data.
        /// </summary>
        private readonly ISerializer _serializer;
        private readonly IFileCache _fileCache;
        private readonly IConfiguration _configuration;

        private readonly JsonSerializer _jsonSerializer;
        /// <summary>
        /// Optional; when it is null, CreateCanvasRenderer builds a CanvasRenderer from the
        /// configuration and color management instead.
        /// </summary>
        private readonly Func<ICanvasRenderer> _rendererFactoryMethod;
        private readonly IColorManagement _colorManagement;


        public Canvas(IConfiguration configuration, IFileCache fileCache, ILogger ccLogger, IColorManagement colorManagement, Func<ICanvasRenderer> rendererFactoryMethod = null)
        {
            _fileCache = fileCache;
            _configuration = configuration;
            _jsonSerializer = new JsonSerializer(_configuration, _fileCache, ccLogger, colorManagement);
            _serializer = new ArchiveSerializer(fileCache, ccLogger);
            _colorManagement = colorManagement;
            MaxJsonLength = 104857600;
            // The layer collection is given a reference back to this canvas.
            Layers = new LayerCollection(this);
            _rendererFactoryMethod = rendererFactoryMethod;

            // Defaults are no tags, 96 DPI on both axes, zoom 1, single selection only and a
            // mouse-move timeout of 100; WorkspaceWidth, WorkspaceHeight and the nullable limits
            // stay at 0 or null.
            Tags = new Dictionary<string, object>();
            ScreenXDpi = 96f;
            ScreenYDpi = 96f;
            Zoom = 1f;
            MultipleSelectionEnabled = false;
            MouseMoveTimeout = 100;
        }

        public string Data
        {
            // Each read builds a fresh CanvasData snapshot, so the string reflects any changes
            // made since the last read.
            get
            {
                return _jsonSerializer.Serialize(new CanvasData(this));
            }
            set
            {
                // A null or empty string leaves the canvas untouched; any other value is
                // deserialized and applied onto this instance rather than replacing it.
                if (!string.IsNullOrEmpty(value))
                    _jsonSerializer.Deserialize<CanvasData>(value).ApplyState(this);
            }
        }

        public int MaxJsonLength { get; set; }

        public LayerCollection Layers { get; private set; }

        public float WorkspaceHeight { get; set; }

        public float WorkspaceWidth { get; set; }

        public float ScreenXDpi { get; set; }

        public float ScreenYDpi { get; set; }
 
        public float? TargetDpi { get; set; }

        public float? MinFontSize { get; set; }

        public float? MaxFontSize { get; set; }

        public float? MinLeading { get; set; }

        public float? MaxLeading { get; set; }

        public float Zoom { get; set; }

        public Dictionary<string, object> Tags { get; private set; }

        public bool MultipleSelectionEnabled { get; set; }

        public int MouseMoveTimeout { get; set; }

        public bool DisableSmoothing { get; set; }

        public ColorProfile RgbColorProfile { get; set; }

        public ColorProfile CmykColorProfile { get; set; }

        public ColorProfile GrayscaleColorProfile { get; set; }

        /// <summary>
        /// A new SourceColorProfiles is built on every read from the three profile properties as
        /// they are at that moment.
        /// </summary>
        public ISourceColorProfiles SourceColorProfiles => new SourceColorProfiles(RgbColorProfile, CmykColorProfile, GrayscaleColorProfile);

        /// <summary>
        /// Deferred iterator: image handlers placed directly on any layer come first, then, for
        /// each placeholder handler, its content and its top and bottom frames when they are image
        /// handlers.
        /// </summary>
        public IEnumerable<ImageItemHandler> GetImageItemHandlers()
        {
            foreach (var imageHandler in Layers.SelectMany(layer => layer.ItemHandlers).OfType<ImageItemHandler>())
                yield return imageHandler;

            // Layers are walked a second time, so results arrive in two groups; for example, an
            // image in layer 2 comes before a placeholder's image in layer 1.
            foreach(var placeholderHandler in Layers.SelectMany(l=>l.ItemHandlers).OfType<PlaceholderItemHandler>())
            {
                if (placeholderHandler.Content is ImageItemHandler)
                    yield return placeholderHandler.Content as ImageItemHandler;

                foreach (var item in placeholderHandler.TopFrames)
                    if (item is ImageItemHandler)
                        yield return item as ImageItemHandler;

                foreach (var item in placeholderHandler.BottomFrames)
                    if (item is ImageItemHandler)
                        yield return item as ImageItemHandler;
            }
        }

        /// <summary>
        /// Returns the first top-level handler, in layer order, whose Item equals the given item,
        /// or null when none matches; placeholder contents and frames are not searched.
        /// </summary>
        public ItemHandler GetItemHandler(Item item)
        {
            return Layers
                .SelectMany(l => l.ItemHandlers)
                .FirstOrDefault(itemHandler => itemHandler.Item.Equals(item));
        }

        public void Serialize(Stream stream)
        {
            // Uses the archive format, not the JSON that Data produces.
            _serializer.Serialize(this, stream);
        }

        public void Deserialize(Stream stream)
        {
            _serializer.Deserialize(stream, this);
        }

        public GraphicsMill.Bitmap RenderWorkspace(
            RenderingContext renderingContext,
            float dpi, 
            ColorSpace destinationColorSpace,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            RectangleF? bounds = null,
            GraphicsMill.Color backgroundColor = null,
            bool isPreview = false,
            WorkspaceTransformParams workspaceTransformParams = null, 
            bool isSingleColorTargetContainer = false)
        {
            // A missing transform becomes an explicit no-flip, no-rotation object before it
            // reaches the renderer.
            workspaceTransformParams = workspaceTransformParams ?? new WorkspaceTransformParams(RenderingConfig.FlipType.None, RenderingConfig.RotationType.None);
            return CreateCanvasRenderer().Render(renderingContext, this, dpi, backgroundColor, destinationColorSpace, colorSettings, profilesProvider, bounds, isPreview, isSingleColorTargetContainer, workspaceTransformParams);
        }

        public void RenderWorkspace(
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
            bool isPdfRenderDeviceProfileEnabled = false)
        {
            workspaceTransformParams = workspaceTransformParams ?? new WorkspaceTransformParams(RenderingConfig.FlipType.None, RenderingConfig.RotationType.None);
            // This overload always passes false for the single-color-target flag and forwards the
            // PDF boxes and the device-profile flag.
            CreateCanvasRenderer().Render(renderingContext, writer, this, dpi, backgroundColor, destinationColorSpace, colorSettings, profilesProvider, bounds, isPreview, false, workspaceTransformParams, pdfBoxes, isPdfRenderDeviceProfileEnabled);
        }

        /// <summary>
        /// When a factory is supplied, each call returns whatever it yields; otherwise a new
        /// CanvasRenderer is created per call.
        /// </summary>
        private ICanvasRenderer CreateCanvasRenderer()
        {
            return _rendererFactoryMethod == null
                ? new CanvasRenderer(_configuration, _colorManagement)
                : _rendererFactoryMethod();
        }
    }
}
