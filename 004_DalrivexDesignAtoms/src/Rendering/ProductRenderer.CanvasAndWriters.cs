using System;
using System.Collections.Generic;
using Dalrivex.GraphicsMill.Templates;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Color = Dalrivex.GraphicsMill.Color;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;

namespace Dalrivex.DesignAtoms.Rendering
{
    /// <summary>
    /// Class is responsible for rendering products.
    /// </summary>
    public partial class ProductRenderer : IProductRenderer
    {
        private async Task<Bitmap> RenderSurfaceProof(
            RenderingContext renderingContext,
            Surface surface,
            RenderingConfig renderingConfig,
            float dpi,
            SizeF size)
        {
            ICanvas canvas = null;
            List<ICanvas> channelCanvases = null;

            var surfaceRendering = renderingConfig.GetSurfaceConfig(_mergeUtil, surface);
            var defaultHiResRendering = RenderingConfig.GetDefault().DefaultHiResOutputRendering;
            var hiResRendering = renderingConfig.GetHiResOutputRendering(_mergeUtil, surface, surface.PrintAreas.First()) 
                                 ?? defaultHiResRendering;

            var colorSettings = await _colorSettingsFactory.CreateProofRenderingColorSettingsAsync(surfaceRendering.ProofImage, hiResRendering).ConfigureAwait(false);
            var profilesProvider = await CreateColorProfilesProvider(surface).ConfigureAwait(false);

            using (new PrintAreaParentSurfaceRestorer(surface.PrintAreas))
            {
                var sizeInSurfaceCoordinatesBased = new SizeF(size.Width, size.Height);

                var printAreasSurface = new Surface(
                    sizeInSurfaceCoordinatesBased.Width,
                    sizeInSurfaceCoordinatesBased.Height,
                    null,
                    surface.PrintAreas) { Containers = surface.Containers };

                var hiResDpi = hiResRendering.Dpi.Value;
                var printAreasContainers = printAreasSurface.Containers;

                var containersWithNonDefaultRenderingType = printAreasContainers.Where(c => c.RenderingType != RenderingType.Normal).ToArray();

                if (containersWithNonDefaultRenderingType.Any())
                {
                    var containersWithDefaultRenderingType =
                        printAreasContainers.Where(c => c.RenderingType == RenderingType.Normal).ToArray();

                    printAreasContainers.Clear();
                    printAreasContainers.AddRange(containersWithDefaultRenderingType);

                    foreach (var container in containersWithNonDefaultRenderingType)
                    {
                        container.ParentComponent = printAreasSurface;
                    }

                    var canvases = new List<ICanvas>();
                    channelCanvases = canvases;

                    foreach (var container in containersWithNonDefaultRenderingType)
                    {
                        var renderedCanvas = await CreateCanvas(
                            renderingContext, container, hiResDpi, ColorSpaceConverter.ToGm(ProofImageColorSpace), true
                            ).ConfigureAwait(false);

                        canvases.Add(renderedCanvas);
                    }
                }

                var canvasBuilderSettings = new CanvasBuilderSettings
                {
                    Dpi = hiResDpi,
                    IncludeCropMarks = true,
                    IncludeSafetyLines = surfaceRendering.ProofImage.SafetyLinesEnabled.GetValueOrDefault(),
                    IncludeOnlyRenderingType = new[] { RenderingType.Normal },
                    CanvasType = CanvasType.Proof,
                    ForceLegacyTextRendering = renderingContext.ForceLegacyTextRendering
                };
                canvas = _canvasBuilder.BuildCanvas(
                    printAreasSurface,
                    null,
                    null,
                    canvasBuilderSettings);
                if (canvas == null)
                {
                    return null;
                }
                if (surfaceRendering.ProofImage.SafetyLinesEnabled == true)
                {
                    foreach (var printArea in printAreasSurface.PrintAreas)
                    {
                        EnablePrintingForSafetyLinesItemHandlers(canvas, printArea, surfaceRendering.ProofImage.CropSafetyLineName);
                    }
                }
            }

            var rotateType = NormalizeRotateMode(surfaceRendering.ProofImage.RotateMode, surface.RotateAngle);
            var workspaceTransformParams = new WorkspaceTransformParams(surfaceRendering.ProofImage.FlipMode, rotateType);
            Bitmap resultBitmap;


            _logger.TraceExt("render canvas");
            resultBitmap = canvas.RenderWorkspace(renderingContext, dpi, ProofImageColorSpace, colorSettings, profilesProvider,
                workspaceTransformParams: workspaceTransformParams);
            _logger.TraceExt("render canvas done");

            if (channelCanvases != null)
            {
                foreach (var subContainerCanvas in channelCanvases)
                {
                    using (var renderedCanvasBitmap = subContainerCanvas.RenderWorkspace(renderingContext, dpi, ProofImageColorSpace, colorSettings, profilesProvider,
                        workspaceTransformParams: workspaceTransformParams))
                    using (var resultBitmapGraphics = resultBitmap.GetAdvancedGraphics())
                        resultBitmapGraphics.DrawImage(renderedCanvasBitmap, 0, 0);
                }
            }

            return resultBitmap;
        }

        private static void EnablePrintingForSafetyLinesItemHandlers(ICanvas canvas, PrintArea printArea, string cropSafetyLineName)
        {
            if (printArea.ParentSurface == null) return;

            var cropSafetyLineItemHandlersName = CanvasBuilder.GetSafetyLineItemName(cropSafetyLineName);

            var ch = canvas.Layers
                .SelectMany(x => x.ItemHandlers
                    .Where(i => i.Name.Equals(cropSafetyLineItemHandlersName, StringComparison.InvariantCultureIgnoreCase)));

            if (ch != null)
            {
                foreach (var itemHandler in ch)
                {
                    itemHandler.Permissions.NoPrint = false;
                }
            }
        }

        private static Rectangle ConvertRectangleInPointsToPixels(float dpi, RectangleF rectangle)
        {
            return new Rectangle(
                Utils.Units.ConvertPointsToPixels(dpi, rectangle.X),
                Utils.Units.ConvertPointsToPixels(dpi, rectangle.Y),
                Utils.Units.ConvertPointsToPixels(dpi, rectangle.Width),
                Utils.Units.ConvertPointsToPixels(dpi, rectangle.Height));
        }

        /// <summary>
        /// Takes as input a <see cref="Product"/> instance and thumbnail size and generates an image representing the front side of the product as a JPEG image.
        /// </summary>
        /// <param name="product">Product used for thumbnail generation</param>
        /// <param name="renderingConfig">Specifies additional rendering options.</param>
        /// <param name="surfaceIndex">Surface index</param>
        /// <param name="size">Required size for the resulting thumbnail</param>
        /// <returns>Id of an image in file cache</returns>
        public Task<string> RenderThumbnail(
            Product product,
            RenderingConfig renderingConfig,
            int surfaceIndex,
            Size size)
        {
            if (product == null)
                throw new ArgumentNullException("product");

            if (surfaceIndex < 0 || surfaceIndex > product.Surfaces.Count - 1)
                throw new ArgumentOutOfRangeException("surfaceIndex");

            if (size.Width <= 0 || size.Height <= 0)
                throw new ArgumentException("Size cannot be negative.", "size");

            var surface = product.Surfaces[surfaceIndex];
            surface.PreviewMockups.Clear();

            foreach (var item in surface.GetAllItems().OfType<Item>())
                item.VisualizationPermissions.NoPrint = item.VisualizationPermissions.NoShow;

            if (product.WatermarkConfig?.Visibility != null)
                product.WatermarkConfig.Visibility.Proof = false;

            var surfaceProofConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface)?.ProofImage;
            
            return RenderProofImage(
                product,
                new RenderingConfig()
                {
                    DefaultProofRendering = surfaceProofConfig ?? new RenderingConfig.ProofImageRendering()
                    {
                        CropSafetyLineName = "",
                        FileFormat =  FileFormat.Jpeg, 
                        FlipMode = Configuration.RenderingConfig.FlipType.None,
                        MockupEnabled = !surface.Mockup.IsEmptyMockup(),
                        SafetyLinesEnabled = false,
                        ShowStubContent = false,
                        SpineAndFoldingLinesEnabled = true
                    }
                },
                surfaceIndex,
                0,
                size,
                ResizeMode.SkewToFill, 
                #if DEBUG
                true
                #else
                false
                #endif
                );
        }

        public async Task<RectangleF> RenderItems(Stream stream, Item[] items, RenderingConfig renderingConfig)
        {
            if (stream == null) throw new System.ArgumentNullException(nameof(stream));

            if (items == null || items.Length == 0) throw new ArgumentException("Items cannot be null or empty", nameof(items));

            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);

            var group = new GroupItem(items);
            var groupHandler = _itemHandlerFactory.CreateItemHandler(group) as GroupItemHandler;
            var groupBounds = groupHandler.Bounds;
            var printArea = new PrintArea(groupBounds);

            var surface = new Surface(groupBounds.Right, groupBounds.Bottom, null);
            
            surface.Containers.Add(new SurfaceContainer(new[] {group}, false));
            surface.PrintAreas.Add(printArea);


            await RenderHiRes(stream, printArea, renderingConfig).ConfigureAwait(false);
            return groupBounds;
        }

        private async Task<ICanvas> CreateCanvas(RenderingContext renderingContext, Surface surface, float? dpi = null,
            WatermarkConfig watermarkConfig = null, RenderingConfig.ProofImageRendering proofConfig = null,
            SurfaceContainer renderedContainer = null, bool isPreview = false)
        {
            if (renderedContainer == null)
            {
                var surfaceInnerContainers = surface.Containers.Where(c => c.RenderingType != RenderingType.Normal).ToArray();

                foreach (var container in surfaceInnerContainers)
                {
                    surface.Containers.Remove(container);
                }
            }

            var canvasBuilderSettings = new CanvasBuilderSettings
            {
                IncludeCropMarks = true,
                MockupEnabled = proofConfig?.MockupEnabled ?? false,
                IncludeSafetyLines = proofConfig?.SafetyLinesEnabled ?? false,
                Dpi = dpi ?? RenderingConfig.HiResOutputRendering.GetDefault().Dpi ?? ProofImageDpi,
                CanvasType = CanvasType.Proof,
                ForceLegacyTextRendering = renderingContext.ForceLegacyTextRendering,
                IncludeSpineAndFoldingLines = proofConfig?.SpineAndFoldingLinesEnabled ?? false
            };

            return _canvasBuilder.BuildCanvas(
                surface,
                null,
                watermarkConfig,
                canvasBuilderSettings,
                renderedContainer,
                await GetRenderer(renderedContainer, isPreview).ConfigureAwait(false));
        }

        private Canvas.ICanvas CreateCanvas(PrintArea printArea, float dpi, CanvasBuilderSettings settings, WatermarkConfig watermarkConfig)
        {
            return _canvasBuilder.BuildCanvas(
                printArea.ParentSurface,
                printArea,
                watermarkConfig,
                settings);
        }

        private async Task<ICanvas> CreateCanvas(RenderingContext renderingContext, SurfaceContainer container, float dpi, Dalrivex.GraphicsMill.ColorSpace? targetColorSpace, bool isPreview = false)
        {
            if (!(container.ParentComponent is Surface surface))
                return null;

            var sub = new Surface(surface.Width, surface.Height, null, surface.PrintAreas) { Containers = new Canvas.Collection.Collection<SurfaceContainer>() { container } };
            return await CreateCanvas(renderingContext, sub, dpi, null, null, container, isPreview).ConfigureAwait(false);
        }

        private void CreateImageWriterAndRender(
            FileFormat fileFormat,
            Stream stream,
            RenderingConfig.HiResOutputRendering hiResOutputRendering,
            ColorProfile hiResColorProfile,
            bool isPreview,
            object state,
            Action<ImageWriter> renderWithImageWriter)
        {
            CreateImageWriterAndRender(fileFormat, stream, hiResOutputRendering, hiResColorProfile, isPreview, state,
                imageWriter => Task.Run(() => renderWithImageWriter(imageWriter))).Wait();
        }

        private async Task CreateImageWriterAndRender(
            FileFormat fileFormat,
            Stream stream,
            RenderingConfig.HiResOutputRendering hiResOutputRendering,
            ColorProfile hiResColorProfile,
            bool isPreview,
            object state,
            Func<ImageWriter, Task> renderWithImageWriter)
        {
            using (var imageWriter = CreateImageWriter(fileFormat, stream, hiResOutputRendering, hiResColorProfile, isPreview))
            {
                await renderWithImageWriter(imageWriter).ConfigureAwait(false);
            }

            if (!isPreview)
            {
                OnRenderedFile(state, stream.Length);
            }
        }

        private string CreateImageWriterAndRender(
            FileFormat fileFormat,
            RenderingConfig.HiResOutputRendering hiResOutputRendering,
            ColorProfile hiResColorProfile,
            bool isProof,
            object state,
            Action<ImageWriter> renderWithImageWriter)
        {
            return CreateImageWriterAndRender(fileFormat, hiResOutputRendering, hiResColorProfile, isProof, state,
                imageWriter => Task.Run(() => renderWithImageWriter(imageWriter))).Result;
        }

        private async Task<string> CreateImageWriterAndRender(
            FileFormat fileFormat,
            RenderingConfig.HiResOutputRendering hiResOutputRendering,
            ColorProfile hiResColorProfile,
            bool isProof,
            object state,
            Func<ImageWriter, Task> renderWithImageWriter)
        {
            var filePath = FsUtils.GetTempFilePath(_configuration.TempDirectory, fileFormat);
            try
            {
                using (var imageWriter = CreateImageWriter(filePath, hiResOutputRendering, hiResColorProfile))
                {
                    await renderWithImageWriter(imageWriter).ConfigureAwait(false);
                }

                var fileId = _fileCache.AddFile(filePath, false);

                if (!isProof)
                {
                    var fileInfo = new FileInfo(filePath);
                    OnRenderedFile(state, fileInfo.Length);
                }

                return fileId;
            }
            finally
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

       
        private ImageWriter CreateImageWriter(FileFormat fileFormat, Stream stream, RenderingConfig.HiResOutputRendering hiResOutputRendering,
            ColorProfile hiResColorProfile = null, bool isPreview = false)
        {

            var fileWriter = fileFormat == FileFormat.Pdf && !isPreview && IsPdfRenderDeviceProfileEnabled(hiResOutputRendering)
                ? new PdfWriter(stream, new OutputIntent { Profile = hiResColorProfile })
                : ImageWriter.Create(fileFormat, stream);

            SetImageWriterParams(
                fileWriter,
                hiResOutputRendering?.Compression, 
                hiResOutputRendering?.JpegCompressionQuality, 
                hiResOutputRendering?.PdfMetadata,
                hiResColorProfile, 
                hiResOutputRendering?.PdfTextOutputMode);
            return fileWriter;
        }
    }
}
