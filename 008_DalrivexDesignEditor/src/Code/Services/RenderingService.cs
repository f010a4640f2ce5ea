/*
 * Renders thumbnails for PSD templates, gallery files, SVG or PDF shapes and product surfaces, and
 * stores each result in a file cache under an id built from the inputs, so a repeated request
 * returns the cached id without rendering again. The template and shape paths build a product in
 * memory and pass it to the concrete product renderer. GetGalleryPreviewThumbnailId uses them to
 * turn PSD, SVG or PDF gallery files into cached images before an ImageResizer produces the final
 * thumbnail. Surface thumbnails are rendered through a long-running task keyed by cache id, and
 * each rendered temporary file is added to the cache and then deleted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Code.ViewModel;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;
using NLog;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class RenderingService : IRenderingService
    {
        /// <inheritdoc />
        public RenderingService(
            IFileCache fileCache,
            IProductRenderer productRenderer,
            IItemHandlerFactory itemHandlerFactory,
            IProductHandler productHandler,
            EditorInitController editorInitController,
            IConfiguration configuration,
            IFontService fontService,
            IColorManagement colorManagement,
            ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            ISvgReaderFactory svgReaderFactory,
            IGmColorConverter gmColorConverter
        )
        {
            _fileCache = fileCache;
            _productRenderer = productRenderer;
            _itemHandlerFactory = itemHandlerFactory;
            _productHandler = productHandler;
            _editorInitController = editorInitController;
            _configuration = configuration;
            _fontService = fontService;
            _colorManagement = colorManagement;
            // The external converter is built here from the configuration rather than injected,
            // and is handed to every ImageResizer this service creates.
            _externalConverter = new ExternalConverter(_configuration);
            _imageParamsReader = imageParamsReader;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _svgReaderFactory = svgReaderFactory;
            _gmColorConverter = gmColorConverter;
        }
        
        /// <summary>
        /// Loads init data for the PSD at filePath, optionally applies a theme, and renders the
        /// first surface only when the computed cache id is missing. The id is returned even if
        /// rendering yields no file, so callers can receive an id that is not in the cache.
        /// </summary>
        public async Task<string> RenderTemplateThumbnailByProduct(string filePath, int width, int height, bool onlyMainContainer = false, ProductThemeConfig productTheme = null)
        {
            var initData = await _editorInitController.GetInitDataByPathToPsd(filePath).ConfigureAwait(false);
            
            if (productTheme != null)
               _productHandler.ApplyProductTheme(initData.Product, productTheme, initData.RenderingConfig);

            var fileType = initData.RenderingConfig.DefaultProofRendering.FileFormat;
            var hashList = new List<byte>();
            hashList.AddRange(Md5Utils.ComputeFileId(filePath));
            // The theme's hash code joins the file id in the key, so each theme gets its own cache
            // entry; with no theme, 0 is used.
            hashList.AddRange(BitConverter.GetBytes(productTheme?.GetHashCode() ?? 0));
            var fileHash = Md5Utils.CalculateMD5(hashList.ToArray());
            // The extension comes from the format read before the onlyMainContainer branch
            // switches rendering to Jpeg. For example, card.psd at 200 by 300 yields
            // "card_<md5>_byproduct[200x300].<format>".
            var result = $"{Path.GetFileNameWithoutExtension(filePath)}_{fileHash}_byproduct[{width}x{height}].{fileType}";
            if(!_fileCache.FileExists(result))
            {
                Product product = initData.Product;
                if (onlyMainContainer)
                {
                    // Main-container mode forces Jpeg output and turns off the proof watermark,
                    // but only when the watermark visibility settings exist.
                    initData.RenderingConfig.DefaultProofRendering.FileFormat = FileFormat.Jpeg;
                    if (initData.UiConfig.Watermark?.Visibility != null)
                        initData.UiConfig.Watermark.Visibility.Proof = false;
                
                    // Only the first surface is reduced to its main containers, and it is also the
                    // one rendered below.
                    var surf = product.Surfaces[0];
                    // The loop runs backwards so removing a container does not shift the indexes
                    // of containers still to be visited.
                    for (var containerIndex = surf.Containers.Count - 1; containerIndex >= 0; containerIndex--)
                    {
                        SurfaceContainer container = surf.Containers[containerIndex];
                        if (container.Name == Const.BgContainerName || container.Name == Const.FgContainerName)
                        {
                            surf.Containers.Remove(container);
                        }
                        else
                        {
                            // Placeholders in the kept containers are marked as not holding stub
                            // content before the proof is rendered.
                            foreach (var item in surf.Containers[containerIndex].Items.OfType<PlaceholderItem>())
                                item.IsStubContent = false;
                        }
                    }
                }

                var targetSize = new Size(width, height);
                // If Text is empty show original text
                UpdateTextsForThumbnail(product);

                // The injected renderer is cast to the concrete ProductRenderer, so any other
                // implementation makes this line throw InvalidCastException.
                string tmpFileName = await ((ProductRenderer) _productRenderer).RenderProofImage(product, initData.RenderingConfig, 0, 0, targetSize);
                
                if (tmpFileName != null)
                {
                    AddResultToFileCache(result, tmpFileName);
                }
            }

            return result;
        }

        /// <summary>
        /// Produces a cached thumbnail id for a gallery file. Depending on file type and the chosen
        /// action modes, the file is used as is, rendered as a PSD template, or rasterized as a
        /// vector shape, and the result is then resized to fit width and maxHeight.
        /// </summary>
        public async Task<string> GetGalleryPreviewThumbnailId(IGalleryService galleryService, string id, int width, int maxHeight, 
           ImagePickerController.PsdActionMode psdAction, ImagePickerController.SvgActionMode svgAction, ImagePickerController.PdfActionMode pdfAction,
           ProductThemeConfig productTheme, int pageIndex = 0)
        {
            if (galleryService == null) throw new ArgumentNullException(nameof(galleryService));
            string psdFileName = null;
            var isPsdHasMergedFrame = false;
            bool isSvg;
            bool isPdf;
            // The file is opened only to detect its format. The reader is disposed right away, and
            // the stream is opened again later when its content is needed.
            using (var changedFileStream = await galleryService.GetFileStream(id).ConfigureAwait(false))
            using (var imageReader = ImageReader.Create(changedFileStream))
            {
                if (imageReader is PsdReader)
                {
                    // The PSD path comes from the stream's file name, so a PSD that is not served
                    // as a FileStream gets a null name and is handled like any other image.
                    psdFileName = (changedFileStream as FileStream)?.Name;
                    isPsdHasMergedFrame = (imageReader as PsdReader).MergedImageFrame != null;
                }
                isSvg = imageReader is SvgReader;
                isPdf = imageReader is PdfReader;
                //only need to understand of type, don't need to load full file 
            }

            // Fits the page to the requested width, then shrinks both sides proportionally if the
            // height exceeds maxHeight. Example: a 1000x2000 page at width 200 gives 200x400; with
            // maxHeight 300 the multiplier is 0.75, giving 150x300.
            Func<string, int, bool, Task<Size>> calculateTargetSize = async (sourceId, index, fromFileCache) =>
            {
                Size actualSize;
                if (fromFileCache)
                    actualSize = ImageUtils.GetPageSize(_fileCacheImageParamsReader, sourceId, index);
                else
                    actualSize = await galleryService.GetFilePageSize(sourceId, index).ConfigureAwait(false);
                var targetWidth = width;
                var targetHeight = (int) (actualSize.Height * ((double) targetWidth / actualSize.Width));
                if (targetHeight > maxHeight)
                {
                    var multiplier = (double) maxHeight / targetHeight;
                    targetWidth = (int) (targetWidth * multiplier);
                    targetHeight = (int) (targetHeight * multiplier); // recalculate target sizes
                }

                return new Size(targetWidth, targetHeight);
            };

            var targetSize = await calculateTargetSize(id, pageIndex, false).ConfigureAwait(false);

            // && binds tighter than ||. The original id is kept when the file is not a PSD with a
            // known path, or when the PSD has a merged frame and merged mode was asked for;
            // otherwise the template is rendered at the fitted size.
            var newId = psdFileName == null || isPsdHasMergedFrame && psdAction == ImagePickerController.PsdActionMode.Merged
                ? id
                : await RenderTemplateThumbnailByProduct(psdFileName, targetSize.Width, targetSize.Height, true, productTheme).ConfigureAwait(false);

            // SVG or PDF files not requested in vector mode are rasterized into a PNG shape
            // thumbnail at the requested width.
            if (isSvg && svgAction != ImagePickerController.SvgActionMode.Vector ||
                isPdf && pdfAction != ImagePickerController.PdfActionMode.Vector)
            {
                // Group mode applies to SVG in group or clipart mode and to PDF in group mode;
                // every other case renders a single shape item.
                var isAsGroup = isSvg && (svgAction == ImagePickerController.SvgActionMode.Group ||
                                          svgAction == ImagePickerController.SvgActionMode.Clipart) ||
                                isPdf && pdfAction == ImagePickerController.PdfActionMode.Group;
                Func<string, Task<Stream>> f = async fileId => await galleryService.GetFileStream(fileId).ConfigureAwait(false);
                newId = await RenderShapeThumbnail(f, id, width, pageIndex, isAsGroup).ConfigureAwait(false);
                // The size is recomputed from the rasterized PNG in the file cache, which has only
                // page 0, so pageIndex is reset for the resizer too.
                targetSize = await calculateTargetSize(newId, 0, true).ConfigureAwait(false);
                pageIndex = 0;
            }

            // A missing newId is filled with the original gallery file's bytes. This is how an
            // untouched gallery file, whose newId equals id, first enters the cache.
            if (!_fileCache.FileExists(newId))
            {   //file is not saved to cache so we need either create content or save changed state of psd representation.  
                using (var stream = await galleryService.GetFileStream(id).ConfigureAwait(false))               
                    _fileCache.AddFileWithId(newId, stream);
            }
            
            // pageIndex is the requested page unless the vector branch reset it to 0 for the
            // single-page PNG.
            var imageResizeOptions = new ResizeOptions(
                _configuration,
                _fileCache,
                _imageParamsReader,
                _fileCacheImageParamsReader,
                newId,
                targetSize,
                _colorManagement,
                pageIndex: pageIndex
            );

            var imageResizer = new ImageResizer(_configuration, _fileCache, _fontService, _externalConverter, _svgReaderFactory, _gmColorConverter, _colorManagement);
            return await imageResizer.GetThumbnail(imageResizeOptions);
        }
        /// <summary>
        /// Only placeholder texts that are exactly empty are swapped for their original text, and a
        /// null text is left unchanged. Because the swap edits the product in place, the caller's
        /// product keeps the changed texts.
        /// </summary>
        private static void UpdateTextsForThumbnail(Product product) 
        {
            foreach (var txtItm in product.GetAllItems().OfType<BaseTextItem>())
            {//if text is empty show original text stub
                if (txtItm.Text == "" && txtItm.IsTextPlaceholder)
                    txtItm.Text = txtItm.OriginalText;
            }
        }

        /// <summary>
        /// Rasterizes page pageIndex of an SVG or PDF as a PNG at the given width and caches it.
        /// For example, "logo.svg", width 200, page 0, group mode gives the id
        /// "logo[200x0_0_group].png", and a cache hit returns that id before the stream is read.
        /// </summary>
        public async Task<string> RenderShapeThumbnail(Func<string, Task<Stream>> readStream, string vectorFileId, int width, int pageIndex = 0, bool asGroupItem = false)
        {
            var thumbnailId = $"{Path.GetFileNameWithoutExtension(vectorFileId)}[{width}x0_{pageIndex}{(asGroupItem ? "_group":"")}].png";
            if (_fileCache.FileExists(thumbnailId))
                return thumbnailId;
          
            Item clipart=null;
            using (var stream = await readStream(vectorFileId).ConfigureAwait(false))
            using (var imageReader = ImageReader.Create(stream))
            {
                if (imageReader is SvgReader sr)
                {
                    clipart = asGroupItem ? ImagePickerController.CreateGroupItemFromSvg(sr) : ImagePickerController.CreateShapeItemFromSvg(sr);
                }
                if(imageReader is PdfReader pr)
                {
                    clipart = asGroupItem ? ImagePickerController.CreateGroupItemFromPdf(pr, pageIndex) : ImagePickerController.CreateShapeItemFromPdf(pr, pageIndex);
                }

                // Any format other than SVG or PDF throws here; the using blocks dispose the
                // reader and stream as the exception leaves them.
                if (clipart == null)
                    throw new MediaUnsupportedException("RenderShapeThumbnail: input file is not SVG or PDF");
            }

            var handler = _itemHandlerFactory.CreateItemHandler(clipart);
            // These bounds are taken before any scaling, and the group branch depends on that.
            var bounds = handler.Bounds;
            if (clipart is ShapeItem shape)
            {
                var w = shape.SourcePath.GetBounds().Width;
                // Shapes are only scaled up, never down. A source 50 wide with width 200 gives k =
                // 4, while a source 400 wide keeps k = 1.
                var k = w < width ? width / w : 1.0f;
                shape.SourcePath.Scale(k, k);
                bounds = handler.Bounds;
                // The bounds are re-read after scaling, and the shape is moved so its top-left
                // corner sits at the origin of the surface built below.
                shape.Transform.Translate(-bounds.X, -bounds.Y);
            }

            if (clipart is GroupItem group)
            {
                // The factor uses the unscaled group bounds, so the offset is multiplied by k as
                // well. For example, X = 10 and k = 2 moves each child by -20. Only ShapeItem
                // children are scaled and moved.
                var k = (bounds.Width) < width ? width / (bounds.Width) : 1.0f;
                foreach (var itm in group.Items.OfType<ShapeItem>())
                {
                    itm.SourcePath.Scale(k, k);
                    itm.Transform.Translate(-bounds.X * k, -bounds.Y * k);
                }
            }

            // The final bounds set the size of the single surface and its print area, so the
            // canvas fits the scaled content exactly.
            bounds = handler.Bounds;
            var product = new Product(null, "", new DesignAtoms.Canvas.Collection.Collection<Surface>
            {
                new Surface(bounds.Width, bounds.Height, null, new DesignAtoms.Canvas.Collection.Collection<PrintArea>
                {
                    new PrintArea(new RectangleF(0, 0, bounds.Width, bounds.Height))
                })
                {
                    Containers = new DesignAtoms.Canvas.Collection.Collection<SurfaceContainer>
                    {
                        new SurfaceContainer(new [] {clipart})
                    }
                }
            });

            // The height of 0 in the target size matches the "x0" in the cache id.
            var thumbnailPath = await ((ProductRenderer) _productRenderer).RenderProofImage(product, RenderingConfig.GetDefault(), 0, 0, new Size(width, 0));
            if (thumbnailPath != null)
            {
                AddResultToFileCache(thumbnailId, thumbnailPath);
            }

            return thumbnailId;
        }

        /// <summary>
        /// Blocks the calling thread until every missing thumbnail has been rendered, because it
        /// always waits for the tasks.
        /// </summary>
        public string[] CreateThumbnailUrls(Product product, RenderingConfig renderingSettings, Size maxSize, int[] indexes, string baseUrl)
        {
            return CreateThumbnailUrlsAsync(product, renderingSettings, maxSize, indexes, baseUrl, true).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns one URL per index, in the same order. Rendering starts only for ids missing from
        /// the cache, and when waitForTasks is false a URL may point to a thumbnail still being
        /// rendered. An empty index array yields an empty array.
        /// </summary>
        public async Task<string[]> CreateThumbnailUrlsAsync(Product product, RenderingConfig renderingSettings, Size maxSize, int[] indexes, string baseUrl, bool waitForTasks)
        {
            var urls = new List<string>(indexes.Count());
            var tasks = new List<Task>(indexes.Count());
            foreach (int i in indexes)
            {
                string ext = ImageUtils.GetImageExtension(ProductRenderer.ThumbnailFileFormat);
                string masterKey = GetThumbnailKey(product, i);
                // The id carries no surface index, because the master key already hashes the
                // surface and print area ids. Its bracket format also differs from the ids made by
                // GetProductThumbnailAsync.
                string thumbnailCacheId = string.Format($"{masterKey}[{maxSize.Width}x{maxSize.Height}].{ext}");

                // The id is URL-encoded because it contains brackets and a dot.
                urls.Add(string.Format("{0}/api/rendering/GetThumbnail/{1}", baseUrl, HttpUtility.UrlEncode(thumbnailCacheId)));
                if (!_fileCache.FileExists(thumbnailCacheId))
                {
                    var curIndex = i;
                    tasks.Add(RenderThumbnailToCache(thumbnailCacheId, product, renderingSettings, maxSize, curIndex));
                }
            }
            if(waitForTasks)
                await Task.WhenAll(tasks.ToArray()).ConfigureAwait(false);

            return urls.ToArray();
        }

        /// <summary>
        /// Unlike CreateThumbnailUrlsAsync, the caller supplies the key, and the id includes the
        /// surface index, as in "key[300x200,1].png". The product is fetched only on a cache miss.
        /// </summary>
        public async Task<string> GetProductThumbnailAsync(string key, Func<Task<Tuple<Product, RenderingConfig>>> getProductAsyncFunc, Size maxSize, int surfaceIndex)
        {
            string ext = ImageUtils.GetImageExtension(ProductRenderer.ThumbnailFileFormat);
            string thumbnailCacheId = string.Format($"{key}[{maxSize.Width}x{maxSize.Height},{surfaceIndex}].{ext}");

            if (_fileCache.FileExists(thumbnailCacheId))
            {
                return thumbnailCacheId;
            }

            var productData = await getProductAsyncFunc().ConfigureAwait(false);
            var product = productData.Item1;
            var renderingConfig = productData.Item2;
            await RenderThumbnailToCache(thumbnailCacheId, product, renderingConfig, maxSize, surfaceIndex).ConfigureAwait(false);

            return thumbnailCacheId;
        }

        /// <summary>
        /// The task is keyed by an anonymous object whose value equality depends on the cache id
        /// and method name, so equal ids give equal keys. Inside the delegate, rendering is awaited
        /// synchronously.
        /// </summary>
        private Task RenderThumbnailToCache(string thumbnailCacheId, Product product, RenderingConfig renderingSettings, Size maxSize, int index)
        {
            return ControllerHelper.GetOrAddLongRunningTask<string>(
                new { thumbnailCacheId, actionName = nameof(RenderThumbnailToCache) }, () =>
                {
                    string resultFilepath = ((ProductRenderer)_productRenderer).RenderThumbnail(product, renderingSettings, index, maxSize).GetAwaiter().GetResult();
                    if (resultFilepath != null)
                    {
                        AddResultToFileCache(thumbnailCacheId, resultFilepath);
                    }
                    else
                    {
                        // A null render result is logged and returned, and nothing is added to the
                        // cache.
                        _logger.ErrorExt($"Cannot create thumbnail with id {thumbnailCacheId}", null, nameof(RenderThumbnailToCache));
                    }
                    return resultFilepath;
                });
        }

        /// <summary>
        /// Hashes the concatenated product, surface, first print area and mockup ids with MD5. The
        /// result is 32 upper-case hex characters, since BitConverter's dashes are removed. A
        /// surface with no print areas adds an empty string, a null Mockup throws, and a bad
        /// surfaceIndex throws when the surface is looked up.
        /// </summary>
        public static string GetThumbnailKey(Product product, int surfaceIndex)
        {
            var surface = product.Surfaces[surfaceIndex];
            using (var md5 = MD5.Create())
            {
                var str = $"{product.Id}{surface.Id}{surface.PrintAreas.FirstOrDefault()?.Id}{surface.Mockup.Id}";
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                return BitConverter.ToString(bytes).Replace("-", "");
            }
        }

        /// <summary>
        /// The cache receives the file before the temporary copy is deleted. A failed delete is
        /// only logged, so the temporary file stays on disk and the caller still succeeds.
        /// </summary>
        private void AddResultToFileCache(string fileId, string resultFilepath)
        {
            _fileCache.AddFileWithId(fileId, resultFilepath);
            try
            {
                File.Delete(resultFilepath);
            }
            catch (System.Exception ex)
            {
                _logger.ErrorExt($"Unable to delete {resultFilepath} file. Error: {ex.Message}", null, "AddResultToFileCache");
            }
        }


        private readonly IFileCache _fileCache;
        private readonly IProductRenderer _productRenderer;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IProductHandler _productHandler;
        private readonly EditorInitController _editorInitController;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// The logger is static, so all instances share it.
        /// </summary>
        private readonly static ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IFontService _fontService;
        private readonly IColorManagement _colorManagement;
        private readonly IExternalConverter _externalConverter;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly ISvgReaderFactory _svgReaderFactory;
        private readonly IGmColorConverter _gmColorConverter;
    }
}
