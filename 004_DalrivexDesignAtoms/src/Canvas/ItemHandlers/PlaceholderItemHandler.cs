/*
 * Handles a placeholder shape that holds one content handler and lists of bottom and top frame
 * handlers. Direct drawing paints the shape fill, the bottom frames, the content clipped to the
 * shape, the shape stroke and the top frames, in that order. For image or barcode content, or
 * image frames, ExtendPipeline instead appends drawers, an alpha-masked combiner and the frames'
 * own pipeline steps. Disposable helpers created on the way are collected and handed back through
 * the deps output. UpdateNestedItemHandlers walks the frames and the content, recursing into
 * nested containers.
 */
using System.Drawing;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using Transform = Dalrivex.GraphicsMill.Transforms.Transform;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// It is a canvas object handler. It can draw a shape and operates with image, barcode and text in it.
    /// </summary>
    public sealed class PlaceholderItemHandler : ShapeItemHandler, IPipelineExtender, IContainerItemHandler
    {
        /// <summary>
        /// A content placed in the shape.
        /// </summary>
        private ContentItemHandler _content;

        /// <summary>
        /// Frame lists may be null; every reader checks for null before iterating.
        /// </summary>
        private List<ContentItemHandler> _topFrames;
        private List<ContentItemHandler> _bottomFrames;
        
        /// <summary>
        /// Creates an instance of the handler.
        /// </summary>
        /// <param name="item">Model item.</param>
        public PlaceholderItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger,
            IGmColorConverter gmColorConverter, PlaceholderItem item): this(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item, null)
        {
        }

        /// <summary>
        /// Assigns through the Content property so the content is tagged as placeholder content and
        /// given this handler's layer.
        /// </summary>
        public PlaceholderItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, PlaceholderItem item, ContentItemHandler content) :
            base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {
            Content = content;
        }

        /// <summary>
        /// Null if the model item is not a PlaceholderItem.
        /// </summary>
        public PlaceholderItem Item => base.Item as PlaceholderItem;

        /// <summary>
        /// Copies the base handler, then gives the copy its own clone of the content so the two do
        /// not share one content handler.
        /// </summary>
        public object Clone()
        {
            PlaceholderItemHandler handler = (PlaceholderItemHandler) base.Clone();
            
            if(!IsEmptyContent)
            {
                handler.Content = (ContentItemHandler)Content.Clone();
            }

            return handler;
        }

        /// <summary>
        /// Gets or sets an item handler visibility.
        /// </summary>
        public override bool Visible
        { 
            get
           {
                return base.Visible;
            }
            // Visibility is pushed down to the content only.
            set
            {
                base.Visible = value;

                if(!IsEmptyContent)
                {
                    Content.Visible = value;
                }
            }
        }

        public override ItemHandlerData GetItemHandlerData()
        {
            return new PlaceholderHandlerData(this);
        }

        /// <summary>
        /// Type name reported for the data object built by GetItemHandlerData.
        /// </summary>
        public override string GetItemHandlerDataType()
        {
            return "PlaceholderHandlerData";
        }

        /// <summary>
        /// Content in the shape.
        /// </summary>
        public ContentItemHandler Content
        {
            get
            {
                return _content;
            }
            // Null means an empty placeholder; a non-null content gets its ContentType and takes
            // the current Layer at assignment time.
            set
            {
                _content = value;
                if (_content != null)
                {
                    _content.ContentType = ContentType.PlaceholderContent;
                    _content.Layer = this.Layer;
                }
            }
        }

        #region ContentWrapper
        /// <summary>
        /// Stored on the model item, so it persists with the item rather than the handler.
        /// </summary>
        public bool IsStubContent
        {
            get
            {
                return Item.IsStubContent;
            }
            set
            {
                Item.IsStubContent = value;

            }
        }

        public bool ShowMaskedContent { get; set; }

        public bool IsEmptyContent
        {
            get
            {
                return Content == null;
            }
        }

        /// <summary>
        /// When true, drawing skips the content but still fills and strokes the shape.
        /// </summary>
        public bool IsStubOrEmptyContent
        {
            get
            {
                return IsStubContent || IsEmptyContent;
            }
        }
        #endregion
        /// <summary>
        /// Stored on the model item, like IsStubContent.
        /// </summary>
        public bool IsCoverMode
        {
            get
            {
                return Item.IsCoverMode;
            }
            set
            {
                Item.IsCoverMode = value;

            }
        }

        public List<ContentItemHandler> TopFrames
        {
            get => _topFrames;
            // Setting a non-null list marks each frame as a top frame.
            set
            {
                _topFrames = value;
                if (value!=null)
                {
                    _topFrames = value;
                    foreach (var frame in _topFrames)
                    {
                        frame.ContentType = ContentType.TopFrame;
                    }
                }
            }
        }

        public List<ContentItemHandler> BottomFrames
        {
            get => _bottomFrames;
            set
            {
                _bottomFrames = value;
                if (value!=null)
                {
                    _bottomFrames = value;
                    foreach (var frame in _bottomFrames)
                    {
                        frame.ContentType = ContentType.TopFrame;
                    }
                }
            }
        }

        /// <summary>
        /// Adapts an action to the walker's predicate form; the false return means the overall
        /// result is always false, and func receives null for nested handlers that are not
        /// ContentItemHandler.
        /// </summary>
        public void UpdateContentAndFrames(Action<ContentItemHandler> func)
        {
            Func<ItemHandler, bool> teeFunc = (handler) =>
            {
                func(handler as ContentItemHandler);
                return false;
            };
            UpdateNestedItemHandlers(teeFunc);
        }

        /// <summary>
        /// Order is top frames, bottom frames, then content.
        /// </summary>
        private List<ItemHandler> GetChildHandlers()
        {
            var childrenHandlers = new List<ItemHandler>();

            if (TopFrames != null)
                childrenHandlers.AddRange(TopFrames);
            if (BottomFrames != null)
                childrenHandlers.AddRange(BottomFrames);
            if (Content != null)
                childrenHandlers.Add(Content);

            return childrenHandlers;
        }

        /// <summary>
        /// Returns true if any call returned true; |= does not short-circuit, so every child and
        /// every nested child is visited.
        /// </summary>
        public bool UpdateNestedItemHandlers(Func<ItemHandler, bool> updateFunc)
        {
            var result = false;

            foreach (var child in GetChildHandlers())
            {
                result |= updateFunc(child);

                if (child is IContainerItemHandler childContainer)
                {
                    result |= childContainer.UpdateNestedItemHandlers(updateFunc);
                }
            }

            return result;
        }

        #region Drawing
        internal override void Draw(RenderingContext renderingContext, 
                                    Dalrivex.GraphicsMill.AdvancedDrawing.Graphics graphics, 
                                    IImageParams destImageParams, 
                                    IRenderingColorSettings colorSettings, 
                                    IColorProfilesProvider profilesProvider, 
                                    bool rasterizeVectorLayers,
                                    CompressionType? pdfCompression,
                                    bool isPreview,
                                    bool isSingleColorTargetContainer,
                                    bool isPdfRenderDeviceProfileEnabled)
        {
            System.Drawing.RectangleF itemRectangle = Bounds;
            // An empty or inverted rectangle draws nothing at all, not even the frames.
            if (itemRectangle.Width <= 0 || itemRectangle.Height <= 0)
            {
                return;
            }

            // A PDF target is recognised by the compression value, and only the shape's own fill
            // and stroke get the CMYK flag.
            var disableColorConversionForCmyk = pdfCompression != null;

            FillShape(graphics, 
                      colorSettings, 
                      destImageParams.PixelFormat.ToModel(), 
                      profilesProvider,
                      disableColorConversionForCmyk);

            BottomFrames?.ForEach(frame =>
            {
                frame.Draw(renderingContext, 
                           graphics, 
                           destImageParams,
                           colorSettings, 
                           profilesProvider, 
                           rasterizeVectorLayers, 
                           pdfCompression, 
                           isPreview,
                           isSingleColorTargetContainer,
                           isPdfRenderDeviceProfileEnabled);
            });

            _logger.TraceExt("draw content");
            if (!IsStubOrEmptyContent)
            {
                // The content is drawn inside DrawClippingPath's callback.
                DrawClippingPath(graphics, () =>
                {
                    Content.Draw(renderingContext, 
                                 graphics, 
                                 destImageParams,
                                 colorSettings, 
                                 profilesProvider, 
                                 rasterizeVectorLayers, 
                                 pdfCompression, 
                                 isPreview,
                                 isSingleColorTargetContainer,
                                 isPdfRenderDeviceProfileEnabled);
                });
            }

            StrokeShape(graphics, 
                        colorSettings, 
                        destImageParams.PixelFormat.ToModel(), 
                        profilesProvider,
                        disableColorConversionForCmyk);

            TopFrames?.ForEach(frame =>
            {
                frame.Draw(renderingContext, 
                           graphics, 
                           destImageParams,
                           colorSettings, 
                           profilesProvider, 
                           rasterizeVectorLayers, 
                           pdfCompression,
                           isPreview,
                           isSingleColorTargetContainer,
                           isPdfRenderDeviceProfileEnabled);
            });


        }

        /// <summary>
        /// Builds the shape outline, scaled from 72 dpi to the requested dpi, and intersects it
        /// with the base clipping path when the item has a vector mask.
        /// </summary>
        protected internal override Path GetClippingPath(float dpi = 72, bool rotate = true)
        {
            Path path = GetPath();

            if (!Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72.0F))
            {
                using (System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix())
                {
                    // At dpi 300 the factor is 300 / 72 ≈ 4.17; at 72 no transform is applied.
                    transform.Scale(dpi / 72.0F, dpi / 72.0F, MatrixOrder.Append);
                    path.ApplyTransform(transform);
                }
            }

            if(Item.Mask?.VectorMask != null)
            {
                // The rotate argument only reaches this base call.
                Path vectorMaskPath = base.GetClippingPath(dpi, rotate);
                path = GraphicsMill.AdvancedDrawing.Path.Intersect(path, vectorMaskPath);
            }

            return path;
        }
        #endregion
        
        #region IPipelineExtender Members

        /// <summary>
        /// True when non-stub content is an image or barcode, or when any top or bottom frame is an
        /// image; for example, stub content with one image top frame still returns true.
        /// </summary>
        public bool CanExtendPipeline
        {
            get
            {
                if (IsStubContent || !(Content is ImageItemHandler || Content is BarcodeItemHandler))
                {
                    //  Empty item with frames
                    if ( !(TopFrames?.Any(vo => vo is ImageItemHandler) ?? false) 
                        && !(BottomFrames?.Any(vo => vo is ImageItemHandler) ?? false))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Extends the specified pipeline.
        /// </summary>
        /// <param name="pipeline">The pipeline to extend.</param>
        /// <param name="destImageParams"></param>
        /// <param name="colorSettings"></param>
        /// <param name="scale">The new scale.</param>
        /// <remarks>
        /// Depending on the content types of the component being extended, this method may extend the pipeline.
        /// If the content type of the component is not Image or Barcode and there are no image frames, only the shape fill and stroke are added.
        /// </remarks>
        public void ExtendPipeline(
            Pipeline pipeline,
            IImageParams destImageParams,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            float scale,
            out IEnumerable<IDisposable> deps,
            PointF offset,
            bool isPreview,
            bool isSingleColorContainer)
        {
            // Collects every disposable made for this pipeline, including the logging drawers and
            // the frames' dependencies.
            List<IDisposable> deps2 = new List<IDisposable>();

            CreateLoggingDrawer(pipeline, deps2, "draw pipeline start");

            if (CanExtendPipeline)
            {
                // Device dpi for the alpha mask, e.g. DpiX 300 with scale 0.5 gives 150.
                float dpi = destImageParams.DpiX * scale;
                if( BottomFrames != null)
                {
                    foreach (var frame in BottomFrames)
                    {
                        ImageItemHandler imageFrame = frame as ImageItemHandler;
                        if (imageFrame != null)
                        {
                            imageFrame.ExtendPipeline(pipeline, destImageParams, colorSettings, profilesProvider, scale,
                                out IEnumerable<IDisposable> frameDeps, offset, isPreview, isSingleColorContainer);
                            deps2.AddRange(frameDeps);
                        }
                    }
                }

                // If the pipeline qualifies only through image frames, no shape fill or stroke
                // drawer is added here.
                if (!IsStubContent)
                {
                    if (Content is ImageItemHandler || Content is BarcodeItemHandler)
                    {
                        // Fill drawer first, so the masked content lands on top of the shape fill.
                        pipeline.Add(GetFillShapeDrawer(colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, scale, offset));

                        // The mask limits the content to the shape; the content's opacity is
                        // applied only under normal rendering, otherwise the ratio is 1.
                        ScaleAlpha shapeOpacityTransform = new ScaleAlpha(GetAlphaChannel(dpi, deps2))
                            { AlphaRatio = IsNormalRenderingType() ? Content.Opacity : 1f };
                        Transform combiner = Content.GetImageCombiner(destImageParams, colorSettings, profilesProvider, scale, deps2, shapeOpacityTransform, offset, isPreview, isSingleColorContainer);
                        // The content may supply no combiner, in which case only the fill and
                        // stroke drawers are added.
                        if (combiner != null)
                            pipeline.Add(combiner);

                        pipeline.Add(GetStrokeShapeDrawer(colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, scale, offset));
                    }
                }

                //TopFrames
                if (TopFrames != null)
                {
                    foreach (var frame in TopFrames)
                    {
                        ImageItemHandler imageFrame = frame as ImageItemHandler;
                        if (imageFrame != null)
                        {
                            imageFrame.ExtendPipeline(pipeline, destImageParams, colorSettings, profilesProvider, scale,
                                out IEnumerable<IDisposable> frameDeps, offset, isPreview, isSingleColorContainer);
                            deps2.AddRange(frameDeps);
                        }
                    }
                }
            }
            else
            {
                // Fallback: just fill and stroke, though the fill drawer also draws the content's
                // own fill and stroke when content is present and not a stub.
                pipeline.Add(GetFillShapeDrawer(colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, scale, offset));
                pipeline.Add(GetStrokeShapeDrawer(colorSettings, destImageParams.PixelFormat.ToModel(), profilesProvider, scale, offset));
            }

            CreateLoggingDrawer(pipeline, deps2, "draw pipeline end");
            deps = deps2;
        }

        /// <summary>
        /// Does nothing unless tracing is enabled; otherwise adds a drawer that logs the message
        /// when the pipeline reaches it, and records the drawer in deps.
        /// </summary>
        private void CreateLoggingDrawer(Pipeline pipeline, IList<IDisposable> deps, string logMessage)
        {
            if (!_logger.IsTraceEnabled)
                return;

            Drawer drawer = new Drawer();
            drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, (sender, e) =>
            {
                _logger.Trace($"[{GetType().Name}#{Item.Id}#{Item.Name}] {logMessage}");
            });
            pipeline.Add(drawer);
            deps.Add(drawer);

        }

        /// <summary>
        /// Builds a drawer that applies the offset and scale, fills the shape, draws the content's
        /// fill and stroke clipped to the shape outline, then reverts the scale.
        /// </summary>
        private Drawer GetFillShapeDrawer(
            IRenderingColorSettings colorSettings,
            Model.Color.PixelFormat destinationPixelFormat,
            IColorProfilesProvider profilesProvider,
            float scale,
            PointF offset)
        {
            Drawer drawer = new Drawer();
            drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, (sender, e) =>
            {
                e.Graphics.Transform.Translate(offset.X, offset.Y);
                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                {
                    e.Graphics.Transform.Scale(scale, scale);
                }

                FillShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider);

                if (!IsStubOrEmptyContent)
                {
                    // The clip is built at the target graphics' dpi and removed right after, so
                    // later drawing is not clipped.
                    Path path = GetClippingPath(e.Graphics.DpiX);
                    e.Graphics.ClippingPaths.Add(path);
                    Content.FillShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider);

                    // Stroke of the content is drawn too, so its clipping mask is displayed.
                    Content.StrokeShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider);
                    e.Graphics.ClippingPaths.Remove(path);
                }

                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                {
                    // Reverses the earlier scale, e.g. 2 then 0.5.
                    e.Graphics.Transform.Scale(1 / scale, 1 / scale);
                }
            });
            return drawer;
        }

        /// <summary>
        /// Same transform handling as the fill drawer, but only strokes the shape.
        /// </summary>
        private Drawer GetStrokeShapeDrawer(
            IRenderingColorSettings colorSettings,
            Model.Color.PixelFormat destinationPixelFormat,
            IColorProfilesProvider profilesProvider,
            float scale,
            PointF offset)
        {
            Drawer drawer = new Drawer();
            drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, (sender, e) =>
            {
                e.Graphics.Transform.Translate(offset.X, offset.Y);
                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                {
                    e.Graphics.Transform.Scale(scale, scale);
                }

                StrokeShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider);

                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                {
                    e.Graphics.Transform.Scale(1 / scale, 1 / scale);
                }
            });
            return drawer;
        }

        /// <summary>
        /// Builds a grayscale mask the size of the content's drawing rectangle: black background,
        /// shape outline filled white, so the content shows only inside the shape. Returns null
        /// with no content.
        /// </summary>
        private Pipeline GetAlphaChannel(float dpi, IEnumerable<IDisposable> deps)
        {
            if (Content == null)
                return null;

            RotatedRectangleF drawingRect = Content.GetDrawingRectangle(dpi);
            Path clippingPath = GetClippingPath(dpi);


            // Ratio between device and point sizes, e.g. a 400 px tall drawing rectangle for a 100
            // pt content at 288 dpi gives 400 / 100 * 72 / 288 = 1.
            float scaleY = drawingRect.Height / Content.Rectangle.Height * 72f / dpi;
            float scaleX = drawingRect.Width / Content.Rectangle.Width * 72f / dpi;

            using (var coefTransform = new System.Drawing.Drawing2D.Matrix())
            {
                // The path is moved into the content's unrotated frame: rotated back by the
                // content angle around its centre, then shifted so the rectangle's corner is the
                // origin.
                drawingRect.Angle = 0;
                coefTransform.RotateAt(-(float)Content.Angle, drawingRect.Center.ToPointF(), MatrixOrder.Append);
                coefTransform.Translate(-drawingRect.Location.X, -drawingRect.Location.Y, MatrixOrder.Append);

                coefTransform.Scale(scaleY, scaleX, MatrixOrder.Append);

                clippingPath.ApplyTransform(coefTransform);
            }
            ((IList<IDisposable>)deps).Add(clippingPath);
            // The int cast truncates fractional sizes, e.g. 416.7 becomes 416.
            ImageGenerator imageGenerator = new ImageGenerator((int) drawingRect.Width, (int) drawingRect.Height, Dalrivex.GraphicsMill.PixelFormat.Format8bppGrayscale, RgbColor.Black);
            Drawer clippingDrawer = new Drawer();
            clippingDrawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(clippingDrawer, (sender, e) =>
            {
                e.Graphics.FillPath(new Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush(RgbColor.White), clippingPath);
            });

            Pipeline pipeline = new Pipeline(imageGenerator + clippingDrawer);

            return pipeline;

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The content is owned by this handler and disposed with it.
                Content?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
