/*
 * Renders products, single print areas and watermarks to strings, streams or bitmaps. Each public
 * hi-res overload creates a rendering context, merges the caller's config over the defaults and
 * splits the work into rendering tasks. It then wraps processing in begin and end notifications,
 * with the end call in a finally block. Two helpers process a task: they take output settings from
 * the task's first print area, build color settings and a profile provider, and draw every item
 * through one image writer, preparing each surface once per list and releasing it when an item
 * allows. Watermarks are built as a throwaway one-surface product, rendered as a PNG proof image
 * and cached under an id computed from their config and size.
 */
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Rendering.RenderingTask;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Color = Dalrivex.GraphicsMill.Color;
using RgbColor = Dalrivex.DesignAtoms.Model.Color.RgbColor;
using PointF = System.Drawing.PointF;
using Transform = Dalrivex.DesignAtoms.Model.Math.Transform;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using Path = System.IO.Path;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
using FlipType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.FlipType;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        public const float ProofImageDpi = 72f;
        public const int ProofImageDefaultMaxSize = 500;
        private const string _watermarkMockupName = "Watermark";

        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IFileCache _fileCache;
        private readonly ICanvasBuilder _canvasBuilder;
        private readonly IConfiguration _configuration;
        private readonly IMergeUtil _mergeUtil;
        private readonly IColorManagement _colorManagement;
        private readonly IGmColorConverter _gmColorConverter;
        private readonly IImageLoader _imageLoader;
        private readonly IMd5Util _md5Util;
        private readonly ISurfaceHandler _surfaceHandler;
        private readonly IFontService _fontService;
        private readonly IProductHandler _productHandler;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        /// <summary>
        /// Optional: the constructor defaults it to null, so any code using it has to allow for a
        /// missing notifier.
        /// </summary>
        private readonly IRenderingNotifier _renderingNotifier;
        private readonly IRenderingColorSettingsFactory _colorSettingsFactory;
        private readonly IWatermarkItemsBuilder _watermarkItemsBuilder;
        
        /// <summary>
        /// Uses a fresh rendering context, disposed once the awaited render finishes; the callback
        /// supplies a separate output stream for each rendering task.
        /// </summary>
        public async Task RenderHiRes(Func<Stream> getOutputStreamCallback, Product product,
            RenderingConfig renderingConfig = null, object notificationState = null)
        {
            using var renderingContext = CreateRenderingContext();
            await RenderHiRes(renderingContext, getOutputStreamCallback, product, renderingConfig, notificationState);
        }
        
        /// <summary>
        /// Single-stream variant: the internal overload it delegates to throws when the product
        /// needs more than one output.
        /// </summary>
        public async Task RenderHiRes(Stream stream, Product product, RenderingConfig renderingConfig, object notificationState = null)
        {
            using var renderingContext = CreateRenderingContext();
            await RenderHiRes(renderingContext, stream, product, renderingConfig, notificationState);
        }
        
        /// <summary>
        /// Returns one string per rendering task, in task order.
        /// </summary>
        public async Task<IList<string>> RenderHiRes(Product product, RenderingConfig renderingConfig, object notificationState = null)
        {
            using var renderingContext = CreateRenderingContext();
            return await RenderHiRes(renderingContext, product, renderingConfig, notificationState);
        }
        
        /// <summary>
        /// Renders one print area as a single task; the task is built from the print area alone,
        /// without the rendering config.
        /// </summary>
        public async Task<string> RenderHiRes(PrintArea printArea, RenderingConfig renderingConfig, object notificationState = null)
        {
            using var renderingContext = CreateRenderingContext();
            
            // Caller settings are merged over the defaults, so a null or partial config still
            // yields a complete one; every overload does this before reading any setting.
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
            
            var task = RenderingTaskFactory.GetRenderingTask(printArea);
            // The list is local to this call, so surface preparation starts from nothing here.
            var preparedSurfaces = new List<string>();
            
            // Passed by ref so the begin hook can swap in its own state object, which the render
            // and end calls then receive.
            OnRenderingBegin(ref notificationState);
            
            try
            {
                return await ProcessRenderingTaskStringOutput(
                    renderingContext,
                    task,
                    renderingConfig,
                    preparedSurfaces,
                    notificationState);
            }
            finally
            {
                // Runs whether rendering succeeds or throws, so every begin notification is paired
                // with an end.
                OnRenderingEnd(notificationState);
            }
            
        }
        
        /// <summary>
        /// Same flow as the string-returning print-area overload, but the encoded image is written
        /// into the caller's stream.
        /// </summary>
        public async Task RenderHiRes(Stream stream, PrintArea printArea, RenderingConfig renderingConfig, object notificationState = null)
        {
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
            using var renderingContext = CreateRenderingContext();
            
            var task = RenderingTaskFactory.GetRenderingTask(printArea);
            var preparedSurfaces = new List<string>();
            
            OnRenderingBegin(ref notificationState);
            
            try
            {
                await ProcessRenderingTaskToStreamOutput(
                    renderingContext,
                    task,
                    renderingConfig,
                    preparedSurfaces,
                    notificationState,
                    stream);
            }
            finally
            {
                OnRenderingEnd(notificationState);
            }
        }
        
        /// <summary>
        /// The caller owns the context, so several renders can share it; it is not disposed here.
        /// </summary>
        internal async Task RenderHiRes(RenderingContext renderingContext, Func<Stream> getOutputStreamCallback, Product product, RenderingConfig renderingConfig, object notificationState = null)
        {
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
            OnRenderingBegin(ref notificationState);
            
            try
            {
                // Tasks are built inside the try, after the begin notification, so a failure while
                // splitting the product still raises the end notification.
                var tasks = RenderingTaskFactory.GetRenderingTasks(renderingConfig, product, _mergeUtil);
                // Shared by all tasks of this call, so a surface used by several tasks is
                // preloaded and prepared only the first time it appears.
                var preparedSurfaces = new List<string>();
                
                foreach (var task in tasks)
                {
                    // A new stream is requested for every task, giving one output per task.
                    var outStream = getOutputStreamCallback.Invoke();
                    await ProcessRenderingTaskToStreamOutput(
                        renderingContext,
                        task,
                        renderingConfig,
                        preparedSurfaces,
                        notificationState,
                        outStream);
                }
            }
            finally
            {
                OnRenderingEnd(notificationState);
            }
        }
        
        internal async Task<IList<string>> RenderHiRes(RenderingContext renderingContext, Product product, RenderingConfig renderingConfig, object notificationState = null)
        {
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
            // Tasks are built before the begin notification, so an exception from the factory
            // propagates without begin or end being raised.
            var tasks = RenderingTaskFactory.GetRenderingTasks(renderingConfig, product, _mergeUtil);

            OnRenderingBegin(ref notificationState);
            try
            {
                var result = new List<string>();

                var preparedSurfaces = new List<string>();

                foreach (var task in tasks)
                    result.Add(await ProcessRenderingTaskStringOutput(renderingContext, task,  
                        renderingConfig, preparedSurfaces, notificationState));

                return result;
            }
            finally
            {
                OnRenderingEnd(notificationState);
            }
        }
        
        internal async Task RenderHiRes(RenderingContext renderingContext, Stream stream, Product product, RenderingConfig renderingConfig, object notificationState = null)
        {
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
            
            var tasks = RenderingTaskFactory.GetRenderingTasks(renderingConfig, product, _mergeUtil);
            // Count() enumerates the tasks; more than one cannot fit into one stream, so the call
            // fails before any notification. An empty sequence passes this check and then makes
            // First throw InvalidOperationException.
            if (tasks.Count() > 1)
            {
                throw new InvalidOperationException("Unable to render product into a single Stream, multiple outputs required.");
            }
            var task = tasks.First();
            
            OnRenderingBegin(ref notificationState);
            try
            {
                var preparedSurfaces = new List<string>();
                await ProcessRenderingTaskToStreamOutput(renderingContext, task,
                    renderingConfig, preparedSurfaces, notificationState, stream);
            }
            finally
            {
                OnRenderingEnd(notificationState);
            }
        }

        /// <summary>
        /// Preloads resources and then prepares the surface for hi-res output, at most once per
        /// list. The surface id is the key, so two Surface objects with the same id count as one.
        /// For example, items on surface "s1" in tasks A and B: A runs both steps and records "s1",
        /// and B returns at once.
        /// </summary>
        private void EnsureSurfacePrepared(RenderingContext renderingContext, Surface surface, RenderingConfig.HiResOutputRendering hiResOutputRendering, List<string> preparedSurfaces)
        {
            if (preparedSurfaces.Contains(surface.Id))
                return;
            
            PreloadSurfaceResources(renderingContext, surface);
            PrepareSurfaceForHires(surface, hiResOutputRendering);
            
            preparedSurfaces.Add(surface.Id);
        }

        /// <summary>
        /// Draws all items of one task into a single image writer and returns the string that the
        /// writer helper produces.
        /// </summary>
        private async Task<string> ProcessRenderingTaskStringOutput(RenderingContext renderingContext,
            RenderingTask.RenderingTask renderingTask,
            RenderingConfig renderingConfig,
            List<string> preparedSurfaces,
            object notificationState)
        {
            var renderingItems = renderingTask.Items;
            var firstItem = renderingItems.First();
            
            // Format, color and other output options come from the first item's print area and
            // apply to every item in the task; a task with no items makes First throw.
            var hiResOutputRendering = renderingConfig.GetHiResOutputRendering(_mergeUtil, firstItem.PrintArea);

            // ConfigureAwait(false) lets continuations resume on any thread, so the code after it
            // must not depend on a captured synchronization context.
            var renderingColorSettings = await
                _colorSettingsFactory.CreateHiResRenderingColorSettingsAsync(hiResOutputRendering).ConfigureAwait(false);
            
            // One color profile provider is built per task and shared by all of its items.
            var colorProfilesProvider = await CreateColorProfilesProvider(renderingTask).ConfigureAwait(false);
            
            // FileFormat.Value throws InvalidOperationException if the merged config leaves the
            // format unset.
            return await CreateImageWriterAndRender(hiResOutputRendering.FileFormat.Value,
                hiResOutputRendering,
                renderingColorSettings.DestinationProfile,
                false,
                notificationState,
                async (imageWriter) =>
                {
                    foreach (var renderingItem in renderingItems)
                    {
                        // Preparation happens lazily inside the writer callback, just before the
                        // first item that uses the surface is drawn.
                        EnsureSurfacePrepared(renderingContext, renderingItem.Surface, hiResOutputRendering, preparedSurfaces);

                        // Each item is drawn into the same writer in task order, with its own
                        // print area and containers but the task's shared color settings and
                        // profiles.
                        await RenderPrintArea(renderingContext,
                            renderingItem.PrintArea, 
                            renderingItem.Containers,
                            renderingConfig,
                            renderingColorSettings,
                            colorProfilesProvider,
                            null, 
                            imageWriter,
                            false,
                            notificationState);

                        // The surface and its tail surfaces are released right after an item
                        // flagged as able to release them.
                        if (renderingItem.CanReleaseSurface)
                        {
                            ReleaseSurfaceResources(renderingContext, renderingItem.Surface,
                                renderingItem.TailSurfaces);
                        }
                    }
                });
        }
        
        /// <summary>
        /// Stream counterpart of the string helper: same per-item flow, but the encoded result goes
        /// into outputStream and nothing is returned.
        /// </summary>
        private async Task ProcessRenderingTaskToStreamOutput(RenderingContext renderingContext,
            RenderingTask.RenderingTask renderingTask,
            RenderingConfig renderingConfig,
            List<string> preparedSurfaces,
            object notificationState,
            Stream outputStream)
        {
            var firstItem = renderingTask.Items.First();
            var hiresOutputRendering = renderingConfig.GetHiResOutputRendering(_mergeUtil, firstItem.PrintArea);
            
            var renderingColorSettings = await
                _colorSettingsFactory.CreateHiResRenderingColorSettingsAsync(hiresOutputRendering).ConfigureAwait(false);

            var colorProfilesProvider = await CreateColorProfilesProvider(renderingTask).ConfigureAwait(false);

            await CreateImageWriterAndRender(hiresOutputRendering.FileFormat.Value,
                outputStream, hiresOutputRendering, renderingColorSettings.DestinationProfile, false, notificationState,
                async (imageWriter) =>
                {
                    foreach (var renderingItem in renderingTask.Items)
                    {
                        EnsureSurfacePrepared(renderingContext, renderingItem.Surface, hiresOutputRendering, preparedSurfaces);
                        
                        await RenderPrintArea(renderingContext,
                            renderingItem.PrintArea, 
                            renderingItem.Containers,
                            renderingConfig,
                            renderingColorSettings,
                            colorProfilesProvider,
                            null, 
                            imageWriter,
                            false,
                            notificationState);

                        if (renderingItem.CanReleaseSurface)
                        {
                            ReleaseSurfaceResources(renderingContext, renderingItem.Surface,
                                renderingItem.TailSurfaces);
                        }
                    }
                });
        }

        /// <summary>
        /// Returns a cached watermark id with its pixel size and renders it into the cache only
        /// when the id is absent. Because the id comes from the config and size, repeated calls
        /// with the same values reuse one cached file.
        /// </summary>
        public async Task<WatermarkRenderingResult> RenderWatermarkToStorageId(RenderingConfig renderingConfig, WatermarkConfig watermarkConfig, int width, int height)
        {
            var storageId = GetWatermarkStorageId(watermarkConfig, width, height);

            if (!_fileCache.FileExists(storageId))
            {
                // Upscaling is on by default here, so the cached image can be larger than width by
                // height; the returned size is read from the cached file, not from the arguments.
                var tempFilePath = await RenderWatermark(renderingConfig, watermarkConfig, width, height);

                if (tempFilePath != null)
                {
                    // Only a non-null path is stored; a null result leaves the cache without this
                    // id.
                    _fileCache.AddFileWithId(storageId, tempFilePath, false);
                }

                try
                {
                    // Any exception while deleting the temporary file is logged as a warning
                    // instead of thrown, so cleanup never fails the call.
                    File.Delete(tempFilePath);
                }
                catch (global::System.Exception e)
                {
                    _logger.Warn(e, "RenderWatermarkToStorageId: Unable to delete " + tempFilePath + " file.");
                }

            }

            // Checked again because rendering may have produced no file; callers then get a null
            // id and a zero size.
            if (!_fileCache.FileExists(storageId))
            {
                return new WatermarkRenderingResult(null, 0, 0); 
            }

            // The pixel size comes from the cached image itself, read with index 0.
            var imageParams = _fileCacheImageParamsReader.GetSourceImageParams(storageId, 0);
            return new WatermarkRenderingResult(storageId, imageParams.Width, imageParams.Height); 
        }

        /// <summary>
        /// Builds a one-surface product whose single print area covers the whole surface and whose
        /// one container holds the text and/or image watermark, then returns the result of
        /// rendering it as a proof image.
        /// </summary>
        public async Task<string> RenderWatermark(RenderingConfig renderingConfig, WatermarkConfig watermarkConfig,
            float width, float height, bool upscaleEnabled = true)
        {
            _logger.Warn("RenderWaterMark must be rewritten.");
            
            // The name uses the requested size rounded to whole numbers and is built before
            // upscaling, so a call with 640.4 by 480 gives watermark_640x480.
            var product = new Product($"watermark_{width:F0}x{height:F0}", "");
            
            // With upscaling, the helper rewrites width and height in place and returns the factor
            // later applied to file images; without it the size stays as given and the factor is
            // 1.
            var surfaceScale = upscaleEnabled ? CalculateWatermarkUpscaleDimensions(ref width, ref height) : 1;

            var surfaceContainer = new SurfaceContainer(null, false);
            var printArea = new PrintArea(new RectangleF(0, 0, width, height), null, null, null, null);
            
            var surface = new Surface(width, height, null, null);
            surface.PrintAreas.Add(printArea);
            surface.Containers.Add(surfaceContainer);
            product.Surfaces.Add(surface);

            // Text and image watermarks are independent: a config with both gets both layers in
            // the same container, with the text added first.
            if (watermarkConfig.Text != null)
            {
                // A missing font name falls back to the font service default. The color is opaque
                // black, so only the item's Opacity makes it translucent, and the baseline starts
                // at the origin so that the transform alone positions it.
                var plainTextItem = new PlainTextItem()
                {
                    Text = watermarkConfig.Text.Text,
                    Font =
                    {
                        PostScriptName = watermarkConfig.Text.FontSettings.PostScriptName ?? _fontService.DefaultPostscriptName,
                        FauxBold = watermarkConfig.Text.FontSettings.FauxBold,
                        FauxItalic = watermarkConfig.Text.FontSettings.FauxItalic,
                        Size = watermarkConfig.Text.FontSettings.Size,
                    },
                    Opacity = watermarkConfig.Text.Opacity,
                    Color = new RgbColor(0,0,0,System.Convert.ToByte(255)),
                    BaselineLocation = new PointF(0, 0),
                };

                // Called before the transform is assigned, with the possibly upscaled width and
                // height.
                SetWatermarkTextSize(plainTextItem, width, height, watermarkConfig);
                
                // Rotates by -45 degrees and moves the origin-based baseline to the surface
                // centre; a 1000 by 600 surface puts it at (500, 300).
                plainTextItem.Transform = new Transform
                {
                    Angle = -45,
                    TranslateX = width / 2,
                    TranslateY = height / 2
                };
                
                surfaceContainer.Items.Add(plainTextItem);
            }

            if (watermarkConfig.Image != null)
            {
                ImageItem.ImageSource imageSource = null;
                // The image name is resolved relative to the configured watermark folder.
                var imagePath = Path.Combine(watermarkConfig.WatermarkFolderPath,
                    watermarkConfig.Image.Name);

                float imageWidth;
                float imageHeight;
                if (!File.Exists(imagePath))
                {
                    // This watermark will be used instead of the missing file
                    
                    _logger.Error($"Watermark file {watermarkConfig.Image.Name} not found.");
                    // The stub is built for the current scale factor, so its size is used as is
                    // and is not multiplied by surfaceScale again.
                    imageSource = _watermarkItemsBuilder.CreateStubWatermarkImage(surfaceScale);
                    var stubImg = _imageLoader.GetExtendedImageSource(imageSource);
                    imageWidth = stubImg.Width.Value;
                    imageHeight = stubImg.Height.Value;
                }
                else
                {
                    // The stream stays open until the end of the else block, which covers both
                    // creating and measuring the image source.
                    using var fs = File.OpenRead(imagePath);
                    
                    imageSource = _imageLoader.CreateImageSource(fs, 0);
                    var adjustedImage = _imageLoader.GetExtendedImageSource(imageSource);
                    // File images are scaled by the surface's factor; a 200 by 100 image with
                    // factor 2.5 becomes 500 by 250.
                    imageWidth = adjustedImage.Width.Value * surfaceScale;
                    imageHeight = adjustedImage.Height.Value * surfaceScale;
                }

                // Oversized images shrink by the larger overflow ratio and keep their aspect
                // ratio: 800 by 400 on a 500 by 500 surface gives ratios 1.6 and 0.8, scale 1.6,
                // result 500 by 250. Smaller images are not enlarged.
                if (imageWidth > surface.Width || imageHeight > surface.Height)
                {
                    var scale = Math.Max(imageWidth / surface.Width, imageHeight / surface.Height);
                    imageWidth = imageWidth / scale;
                    imageHeight = imageHeight / scale;
                }

                // Tiles start at the top-left corner and the last row and column may run past the
                // edges. A 500 by 500 surface with 200 by 150 tiles gives ceil(2.5)=3 columns and
                // ceil(3.33)=4 rows, 12 items in all.
                if (watermarkConfig.Image.Repeat)
                {
                    var xRepeat = System.Convert.ToInt32(Math.Ceiling(surface.Width / imageWidth));
                    var yRepeat = System.Convert.ToInt32(Math.Ceiling(surface.Height / imageHeight));

                    for (int x = 0; x < xRepeat; x++)
                    {
                        for (int y = 0; y < yRepeat; y++)
                        {
                            var imageItem = new ImageItem(imageSource, new PointF(x * imageWidth, y * imageHeight))
                            {
                                Opacity = watermarkConfig.Image.Opacity,
                            };

                            // The width is set explicitly and the height is derived from it, so
                            // each tile gets the fitted size.
                            _imageLoader.SetImageItemWidth(imageItem, imageWidth, calculateHeight: true);

                            surfaceContainer.Items.Add(imageItem);
                        }
                    }
                }
                else
                {
                    // A single image is centred: a 500 by 250 image on a 500 by 500 surface sits
                    // at (0, 125).
                    var imageItem = new ImageItem(imageSource, new PointF((surface.Width - imageWidth)/2, (surface.Height - imageHeight)/2),
                        imageWidth, imageHeight)
                    {
                        Opacity = watermarkConfig.Image.Opacity,
                    };
                    
                    surfaceContainer.Items.Add(imageItem);
                }
            }

            // The proof settings of the watermark surface's config become the default proof
            // rendering for this render.
            var surfaceRendering = renderingConfig.GetSurfaceConfig(_mergeUtil, product.Surfaces[0]);
            var previewRenderingConfig = new RenderingConfig
            {
                DefaultProofRendering = surfaceRendering.ProofImage
            };

            // Forced to PNG with no flip or rotation, so the watermark keeps its orientation and
            // can carry transparency.
            previewRenderingConfig.DefaultProofRendering.FileFormat = FileFormat.Png;
            previewRenderingConfig.DefaultProofRendering.FlipMode = FlipType.None;
            previewRenderingConfig.DefaultProofRendering.RotateMode = RotationType.None;

            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even value, so
            // 499.5 and 500.5 both become 500.
            return await RenderProofImage(product, previewRenderingConfig, 0, 0,
                new Size(System.Convert.ToInt32(width), System.Convert.ToInt32(height)));
        }

        /// <summary>
        /// Stores the injected services; renderingNotifier is the only optional one.
        /// </summary>
        public ProductRenderer(IConfiguration configuration, IItemHandlerFactory itemHandlerFactory, IFileCache fileCache,
            ICanvasBuilder canvasBuilder, IMergeUtil mergeUtil, IMd5Util md5Util, IColorManagement colorManagement,
            IGmColorConverter gmColorConverter, IImageLoader imageLoader, ISurfaceHandler surfaceHandler,
            IFontService fontService, IProductHandler productHandler, IFileCacheImageParamsReader fileCacheImageParamsReader,
            IRenderingColorSettingsFactory renderingColorSettingsFactory, IWatermarkItemsBuilder watermarkItemsBuilder,
            IRenderingNotifier renderingNotifier = null)
        {
            _itemHandlerFactory = itemHandlerFactory;
            _fileCache = fileCache;
            _canvasBuilder = canvasBuilder;
            _configuration = configuration;
            _mergeUtil = mergeUtil;
            _colorManagement = colorManagement;
            _gmColorConverter = gmColorConverter;
            _imageLoader = imageLoader;
            _md5Util = md5Util;
            _surfaceHandler = surfaceHandler;
            _fontService = fontService;
            _productHandler = productHandler;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _renderingNotifier = renderingNotifier;
            _colorSettingsFactory = renderingColorSettingsFactory;
            _watermarkItemsBuilder = watermarkItemsBuilder;
        }

        /// <summary>
        /// Renders into a memory stream, rewinds it so the bitmap decoder reads from the first
        /// byte, and builds a bitmap from the encoded result.
        /// </summary>
        public async Task<Dalrivex.GraphicsMill.Bitmap> RenderHiResBitmap(PrintArea printArea, RenderingConfig renderingConfig, object notificationState = null)
        {
            using var resultStream = new MemoryStream();
            await RenderHiRes(resultStream, printArea, renderingConfig, notificationState).ConfigureAwait(false);
            resultStream.Position = 0;
            return new Dalrivex.GraphicsMill.Bitmap(resultStream);
        }

        /// <summary>
        /// Throws for a null state; otherwise forwards its product and config with the given
        /// indices, where -1 is the default for both, plus null for the argument after them.
        /// </summary>
        public Task<string> RenderHiResOutput(State state, int surfaceIndex = -1, int printAreaIndex = -1, object notificationState = null)
        {
            if (state == null)
                throw new ArgumentNullException("state cannot be null");

            return RenderHiResOutput(state.Product, state.RenderingConfig, surfaceIndex, printAreaIndex, null, notificationState);
        }
    }
}
