/*
 * Supplies the product renderer's helpers for building output writers, choosing a canvas renderer
 * per container, caching image resources surface by surface, forwarding rendering events to an
 * optional notifier, and loading the color profiles that design items use. CreateImageWriter
 * builds a PdfWriter with an output intent only when IsPdfRenderDeviceProfileEnabled is true,
 * which is also the only case where GetHiResOutputImageColorProfile returns a profile to put in
 * that intent. PreloadSurfaceResources and ReleaseSurfaceResources are meant to bracket each
 * surface in turn, so that images still needed by later surfaces stay cached. Exceptions from
 * notifier calls are logged and never rethrown, so a failing notifier cannot stop rendering.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using NLog;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Rendering.RenderingTask;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using SystemColor = System.Drawing.Color;
using DesignAtomsColor = Dalrivex.DesignAtoms.Model.Color.Color;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using GmColor = Dalrivex.GraphicsMill.Color;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;
using RectangleF = System.Drawing.RectangleF;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
using ColorProfile = Dalrivex.GraphicsMill.ColorProfile;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;

namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        public static readonly ColorSpace ProofImageColorSpace = ColorSpace.Rgb;

        /// <summary>
        /// Thumbnails are fixed at 72 DPI, RGB, a white background and PNG output.
        /// </summary>
        public static readonly float ThumbnailDpi = 72;
        public static readonly ColorSpace ThumbnailColorSpace = ColorSpace.Rgb;
        public static readonly GmColor ThumbnailBackgroundColor = RgbColor.White;
        public static readonly FileFormat ThumbnailFileFormat = FileFormat.Png;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A null hiResOutputRendering leaves every option unset, so the writer keeps its own
        /// defaults; for a PDF, only the text output mode still comes from the application
        /// configuration.
        /// </summary>
        private ImageWriter CreateImageWriter(string filePath, RenderingConfig.HiResOutputRendering hiResOutputRendering = null, ColorProfile hiResColorProfile = null) {
            var compression = hiResOutputRendering?.Compression;
            var jpegCompressionQuality = hiResOutputRendering?.JpegCompressionQuality;
            var pdfMeta = hiResOutputRendering?.PdfMetadata;
            var pdfTextOutputMode = hiResOutputRendering?.PdfTextOutputMode;
            ImageWriter writer;
            // The extension check ignores case, so "out.PDF" also gets the PdfWriter. The null
            // test comes before ToLower so that a null path reaches ImageWriter.Create instead of
            // throwing a NullReferenceException here.
            if (IsPdfRenderDeviceProfileEnabled(hiResOutputRendering) && filePath != null && filePath.ToLower().EndsWith(".pdf")) {
                writer = new PdfWriter(filePath, new OutputIntent { Profile = hiResColorProfile });
            } else {
                writer = ImageWriter.Create(filePath);
            }
            SetImageWriterParams(writer, compression, jpegCompressionQuality, pdfMeta, hiResColorProfile, pdfTextOutputMode);
            return writer;
        }

        /// <summary>
        /// Applies the hi-res output settings that the writer's format takes: JPEG quality, TIFF
        /// compression, and for PDF the compression, quality, document information and text
        /// output mode. Unset values keep the writer's defaults; an unset text output mode takes
        /// the application setting.
        /// </summary>
        private void SetImageWriterParams(
            ImageWriter writer,
            Configuration.RenderingConfig.CompressionType? compression,
            int? jpegCompressionQuality,
            RenderingConfig.PdfMeta pdfMeta,
            ColorProfile colorProfile,
            Model.Configuration.PdfTextOutputMode? pdfTextOutputMode)
        {
            // Writers of any other format fall through the switch and keep their defaults.
            switch (writer)
            {
                case JpegWriter jpegWriter:
                    if (jpegCompressionQuality.HasValue)
                        jpegWriter.Quality = jpegCompressionQuality.Value;
                    break;
                case TiffWriter tiffWriter:
                    if (compression.HasValue)
                        tiffWriter.Compression = GmConverters.CompressionTypeConverter.ToGm(compression.Value);
                    break;
                case PdfWriter pdfWriter:
                    if (compression.HasValue)
                        pdfWriter.Compression = GmConverters.CompressionTypeConverter.ToGm(compression.Value);
                    if (jpegCompressionQuality.HasValue)
                        pdfWriter.Quality = jpegCompressionQuality.Value;
                    if (pdfMeta != null)
                    {
                        // Once a meta object is given, every field is written, and a null field
                        // becomes an empty string rather than keeping the writer's value.
                        pdfWriter.Title = pdfMeta.Title ?? string.Empty;
                        pdfWriter.Author = pdfMeta.Author ?? string.Empty;
                        pdfWriter.Subject = pdfMeta.Subject ?? string.Empty;
                        pdfWriter.Creator = pdfMeta.Creator ?? string.Empty;
                        pdfWriter.Keywords = pdfMeta.Keywords ?? string.Empty;
                    }
                    pdfWriter.TextOutputMode = Common.GmPdfTextOutputModeConverter.ConvertToGm(pdfTextOutputMode ?? _configuration.PdfTextOutputMode);
                    break;
            }
        }

        private static GmColor GetProofImageBackgroundColor(FileFormat format)
        {
            // JPEG has no alpha channel, so it gets opaque white; every other format gets a
            // transparent background.
            return format == FileFormat.Jpeg ? RgbColor.White : RgbColor.Transparent;
        }

        /// <summary>
        /// Returns a factory rather than a renderer, so each call of the factory builds a fresh
        /// renderer. Any profile for a spot color is loaded once here and is then shared by all
        /// renderers the factory creates.
        /// </summary>
        private async Task<Func<ICanvasRenderer>> GetRenderer(SurfaceContainer renderedContainer = null, bool isPreview = false)
        {
            var containerType = renderedContainer?.GetType();
            // The test compares exact types, so a subclass of SurfaceContainer falls through to
            // the texture renderer.
            if (containerType == null || containerType == typeof(SurfaceContainer))
            {
                return () => new CanvasRenderer(_configuration, _colorManagement);
            }
            
            // The profile is loaded whenever the container is a spot color container, even when
            // isPreview is false and the provider goes unused.
            IColorProfilesProvider profilesProvider = renderedContainer is SpotColorContainer spotColorContainer ? await CreateColorProfilesProvider(spotColorContainer.PreviewColor).ConfigureAwait(false) : ColorProfilesPreloader.Empty;

            // GetTextureRendererBitmapFunc validates the container only when the factory runs with
            // isPreview set. So an unsupported container subclass throws at that point, not when
            // GetRenderer is called.
            return () => isPreview ? 
                new TextureContainerRenderer(_configuration, _colorManagement, GetTextureRendererBitmapFunc(renderedContainer, profilesProvider)): 
                new TextureContainerRenderer(_configuration, _colorManagement, null);
        }

        /// <summary>
        /// Each call of the returned function creates a new bitmap, which the caller is responsible
        /// for disposing.
        /// </summary>
        private Func<Bitmap> GetTextureRendererBitmapFunc(SurfaceContainer container, IColorProfilesProvider profilesProvider)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            if (!(container is TextureContainer) && !(container is SpotColorContainer))
            {
                throw new ArgumentException($"Container with type {container.GetType()} not supported. Container id: {container.Id}.");
            }
            
            return () => {
                if (container is TextureContainer textureContainer)
                {
                    var source = textureContainer.PreviewTextureSource;
                    // A file source is read straight from its disk path. Any other source is read
                    // through the file cache by its storage id.
                    if (source.Type == ImageItem.ImageSource.SourceType.File)
                    {
                        return new Bitmap(source.FileSource.FullName);
                    }
                    using (var stream = _fileCache.GetReadStream(source.StorageId, false))
                    {
                        return new Bitmap(stream);
                    }
                }
                // For a spot color the texture is a plain 10×10 24-bit RGB tile at ProofImageDpi,
                // filled with the preview color.
                var result = new Bitmap(10, 10, Dalrivex.GraphicsMill.PixelFormat.Format24bppRgb) { DpiX = ProofImageDpi, DpiY = ProofImageDpi };
                using (var graphics = result.GetAdvancedGraphics())
                {
                    // The type check above leaves SpotColorContainer as the only other type that
                    // can reach this cast.
                    var DAColor = ((SpotColorContainer)container).PreviewColor;
                    // The color conversion uses the provider preloaded in GetRenderer, so the spot
                    // color's profile does not have to be loaded at this point.
                    var br = new SolidBrush(_gmColorConverter.ToGmColor(DAColor, profilesProvider));
                    var rect = new RectangleF(0, 0, result.Width, result.Height);
                    graphics.FillRectangle(br, rect);
                }
                return result;
            };
        }

        /// <summary>
        /// Only Auto is resolved from the surface angle, through EqualsOfFloatNumbers. For example,
        /// Auto with 180 gives Rotate180 and Auto with 45 stays Auto. An explicit mode such as
        /// Rotate90 is returned unchanged whatever the angle, and null gives the enum's zero value.
        /// </summary>
        private static RotationType NormalizeRotateMode(RotationType? mode, float surfaceAngle)
        {
            if (mode == RotationType.Auto)
            {
                if (surfaceAngle.EqualsOfFloatNumbers(90))
                {
                    return RotationType.Rotate90;
                }

                if (surfaceAngle.EqualsOfFloatNumbers(180))
                {
                    return RotationType.Rotate180;
                }

                if (surfaceAngle.EqualsOfFloatNumbers(270))
                {
                    return RotationType.Rotate270;
                }
            }

            return mode.GetValueOrDefault();
        }

        /// <summary>
        /// Records each print area's ParentSurface when it is constructed and writes those values
        /// back on Dispose, so code inside a using block can reassign ParentSurface temporarily.
        /// </summary>
        private class PrintAreaParentSurfaceRestorer : IDisposable
        {
            private class PrintAreaData
            {
                public PrintArea PrintArea;
                public Surface OrigSurface;
            }

            private readonly IEnumerable<PrintAreaData> _printAreas;

            public PrintAreaParentSurfaceRestorer(PrintArea printArea)
                : this(new[] { printArea })
            {
            }

            public PrintAreaParentSurfaceRestorer(IEnumerable<PrintArea> printAreas)
            {
                // ToList takes the snapshot right away. A deferred Select would instead read
                // ParentSurface at Dispose time and write back the changed values.
                _printAreas = printAreas.Select(p => new PrintAreaData { PrintArea = p, OrigSurface = p.ParentSurface }).ToList();
            }

            public void Dispose()
            {
                // Roll back work-around changes
                foreach (var item in _printAreas)
                {
                    item.PrintArea.ParentSurface = item.OrigSurface;
                }
            }
        }

        /// <summary>
        /// Loads a drawing object for every distinct storage id among the surface's image items,
        /// opening each one as a read stream from the file cache.
        /// </summary>
        private void PreloadSurfaceResources(RenderingContext renderingContext, Surface surface)
        {
            var ids = FindStorageIds(surface);
            Func<string, Stream> func = id => _fileCache.GetReadStream(id, true);
            renderingContext.ContentDrawingCache.PreloadContentDrawObjects(ids, func);
        }

        /// <summary>
        /// Frees only the ids that the current surface uses and no surface in tail uses. For
        /// example, if current uses A and B and tail uses B and C, only A is released, and B stays
        /// cached for a later surface.
        /// </summary>
        private void ReleaseSurfaceResources(RenderingContext renderingContext, Surface current, IEnumerable<Surface> tail)
        {
            var surfaceStorageIds = FindStorageIds(current);
            var tailStorageIds = FindStorageIds(tail);
            var idsToRemove = surfaceStorageIds.Where(x => !tailStorageIds.Contains(x));
            renderingContext.ContentDrawingCache.ReleaseContentDrawObjects(idsToRemove);
        }

        private List<string> FindStorageIds(Surface surface)
        {
            return FindStorageIds(new[] { surface });
        }

        private List<string> FindStorageIds(IEnumerable<Surface> surfaces)
        {
            // Flattens surfaces into their containers and then into their image items, and keeps
            // each storage id once.
            return surfaces.SelectMany(surface => surface.Containers, (surface, container) => new { surface, container })
                         .SelectMany(a => a.container.Items.OfType<ImageItem>(), (a, item) => item.Source.StorageId)
                         .Distinct()
                         .ToList();
        }

        /// <summary>
        /// An empty marker object, used as the default state when the caller passes none.
        /// </summary>
        private class DesignAtomsRenderingState
        {
            public DesignAtomsRenderingState()
            {
            }
        }

        /// <summary>
        /// state is passed by ref so that a state created here goes back to the caller, who passes
        /// that same object to the later notifier events.
        /// </summary>
        private void OnRenderingBegin(ref object state)
        {
            try
            {
                if (state == null)
                {
                    state = new DesignAtomsRenderingState();
                }
                _renderingNotifier?.OnRenderingBegin(state);
            }
            catch (global::System.Exception e)
            {
                _logger.ErrorExt(e, "Caught exception from rendering notifier for OnRenderingBegin event.", null, "OnRenderingBegin");
            }
        }

        /// <summary>
        /// Same as the other event methods: a missing notifier is skipped, and an exception from
        /// the notifier is logged and swallowed.
        /// </summary>
        private void OnRenderedPrintArea(object state, float width, float height, float dpi)
        {
            try
            {
                _renderingNotifier?.OnRenderedPrintArea(state, width, height, dpi);
            }
            catch (global::System.Exception e)
            {
                _logger.ErrorExt(e, "Caught exception from rendering notifier for OnRenderedPrintArea event.", null, "OnRenderedPrintArea");
            }
        }

        private void OnRenderedFile(object state, long length)
        {
            try
            {
                _renderingNotifier?.OnRenderedFile(state, length);
            }
            catch (global::System.Exception e)
            {
                _logger.ErrorExt(e, "Caught exception from rendering notifier for OnRenderedFile event.", null, "OnRenderedFile");
            }
        }

        private void OnRenderingEnd(object state)
        {
            try
            {
                _renderingNotifier?.OnRenderingEnd(state);
            }
            catch (global::System.Exception e)
            {
                _logger.ErrorExt(e, "Caught exception from rendering notifier for OnRenderingEnd event.", null, "OnRenderingEnd");
            }
        }

        /// <summary>
        /// Collects the distinct profile descriptions across the surfaces of all task items and
        /// loads them together, so a profile shared by several items is loaded only once.
        /// </summary>
        private Task<IColorProfilesProvider> CreateColorProfilesProvider(RenderingTask.RenderingTask renderingTask)
        {
            var profiles = renderingTask.Items.SelectMany(item => GetColorProfiles(item.Surface)).Distinct();
            return ColorProfilesPreloader.LoadProfiles(_colorManagement.ColorProfileManager, profiles);
        }

        /// <summary>
        /// Does the same across all of the product's surfaces.
        /// </summary>
        private Task<IColorProfilesProvider> CreateColorProfilesProvider(Product product)
        {
            var profiles = product.Surfaces.SelectMany(GetColorProfiles).Distinct();
            return ColorProfilesPreloader.LoadProfiles(_colorManagement.ColorProfileManager, profiles);
        }

        private Task<IColorProfilesProvider> CreateColorProfilesProvider(Surface surface)
        {
            var profiles = GetColorProfiles(surface);
            return ColorProfilesPreloader.LoadProfiles(_colorManagement.ColorProfileManager, profiles);
        }
        /// <summary>
        /// A null color, or a color with a blank profile description, gives the empty provider
        /// without loading anything.
        /// </summary>
        private async Task<IColorProfilesProvider> CreateColorProfilesProvider(DesignAtomsColor color)
        {
            var profile = color != null ? ColorUtils.GetColorProfileDescription(color) : null;
            return string.IsNullOrWhiteSpace(profile) ? ColorProfilesPreloader.Empty : await ColorProfilesPreloader.LoadProfile(_colorManagement.ColorProfileManager, profile).ConfigureAwait(false);
        }

        private IEnumerable<string> GetColorProfiles(Surface surface)
        {
            // Colors without a profile description are dropped, and each remaining description is
            // kept once.
            return GetColors(surface).Select(ColorUtils.GetColorProfileDescription).Where(profile => !string.IsNullOrWhiteSpace(profile)).Distinct();

        }

        private IEnumerable<DesignAtomsColor> GetColors(Surface surface)
        {
            return surface.Containers.SelectMany(GetColors);
        }

        private IEnumerable<DesignAtomsColor> GetColors(Container container)
        {
            // Only entries that are Item instances are asked for their colors, and null colors are
            // skipped.
            return container.Items.Where(item => item is Item).Cast<Item>().SelectMany(item => item.GetAllColors()).Where(color => color != null);
        }

        /// <summary>
        /// Returns null whenever the PDF device profile option is off. CreateImageWriter then uses
        /// ImageWriter.Create instead of building a PDF output intent, even for a ".pdf" path.
        /// </summary>
        private ColorProfile GetHiResOutputImageColorProfile(RenderingConfig.HiResOutputRendering hiResRendering, IRenderingColorSettings colorSettings)
        {
            if (!IsPdfRenderDeviceProfileEnabled(hiResRendering))
            {
                return null;
            }
            return colorSettings.DestinationProfile;
        }
    }
}
