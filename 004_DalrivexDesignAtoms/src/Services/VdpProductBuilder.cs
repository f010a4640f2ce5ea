/*
 * Expands template surfaces into a variable-data product by cloning a source surface once per data
 * entry and filling each clone's items and placeholders through the product handler. Each async
 * build entry point first validates its input. It then downloads every http image address found in
 * the data into the remote image loader's cache, and only after that clones and fills, so the
 * downloads are awaited before any data is applied. The data-set build picks source surfaces
 * through a binding of names and/or indexes and can nest its loops either way, which sets the
 * order of surfaces in the result. The blocking methods wait on the async ones.
 */
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Services
{
    public class VdpProductBuilder : IVdpProductBuilder
    {
        private readonly IProductHandler _productHandler;
        /// <summary>
        /// The logger has a fixed name; its trace messages mark the start and end of each stage of
        /// the data-set build.
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger("VdpProductBuilder");
        private readonly IRemoteImageLoader _remoteImageLoader;
        private readonly IVdpDataSerializer _vdpDataSerializer;

        public VdpProductBuilder(IProductHandler productHandler, IRemoteImageLoader remoteImageLoader, IVdpDataSerializer vdpDataSerializer)
        {
            _productHandler = productHandler;
            _remoteImageLoader = remoteImageLoader;
            _vdpDataSerializer = vdpDataSerializer;
        }

        /// <summary>
        /// Blocks on the async overload; GetAwaiter().GetResult() rethrows the original exception
        /// instead of wrapping it in an AggregateException.
        /// </summary>
        public Product BuildProduct(Surface sourceSurface, SurfaceData data, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            return BuildProductAsync(sourceSurface, data, publicImagesFolderPath, userImagesFolderPath).GetAwaiter().GetResult();
        }

        public Product BuildProduct(Product sourceProduct, DataSet data, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            return BuildProductAsync(sourceProduct, data, publicImagesFolderPath, userImagesFolderPath).GetAwaiter().GetResult();
        }

        public Product BuildProduct(Product sourceProduct, ItemsData itemsData, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            return BuildProductAsync(sourceProduct, itemsData, publicImagesFolderPath, userImagesFolderPath).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds one filled copy of the source surface per entry in data.Data, in that order; for
        /// example, three entries give a three-surface product. The result is a new Product, so
        /// only the surface comes from the template, not any product-level settings.
        /// </summary>
        public async Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            if (sourceSurface == null)
            {
                throw new ArgumentNullException(nameof(sourceSurface));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.Data == null)
            {
                throw new ArgumentException("Data property of SurfaceData must be not null.", nameof(data));
            }

            // An empty list is rejected because it would yield a product with no surfaces.
            if (!data.Data.Any())
            {
                throw new ArgumentException("SurfaceData Data property must contain at least one ItemDataCollection.", nameof(data));
            }

            // Runs before any cloning, so the remote images in the data are already cached when
            // the handler applies item data.
            await PreloadExternalImages(data).ConfigureAwait(false);

            Product vdpProduct = new Product();

            foreach (var itemsData in data.Data)
            {
                var surface = BuildSurfaceWithItemsData(sourceSurface, itemsData, publicImagesFolderPath, userImagesFolderPath);
                vdpProduct.Surfaces.Add(surface);
            }

            return vdpProduct;
        }

        /// <summary>
        /// Starts from a clone of the whole source product so that product-level settings carry
        /// over, then replaces its surfaces with filled copies chosen by each SurfaceData's
        /// binding.
        /// </summary>
        public async Task<Product> BuildProductAsync(Product sourceProduct, DataSet data, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            if (sourceProduct == null)
            {
                throw new ArgumentNullException(nameof(sourceProduct));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.SurfacesData == null || data.SurfacesData.Count == 0)
            {
                throw new ArgumentException("SurfacesData property must have at least one item.", nameof(data));
            }

            if (data.SurfacesData.Any(x => x.Data == null))
            {
                throw new ArgumentException("Data property of SurfacesData elements must be not null.", nameof(data));
            }

            // A single SurfaceData may have an empty list, as long as at least one entry exists
            // across the whole set.
            if (!data.SurfacesData.SelectMany(x => x.Data).Any())
            {
                throw new ArgumentException("SurfacesData Data property must contain at least one ItemDataCollection.", nameof(data));
            }

            _logger.TraceExt("begin");

            _logger.TraceExt("PreloadExternalImages begin...");
            await PreloadExternalImages(data).ConfigureAwait(false);
            _logger.TraceExt("PreloadExternalImages end...");

            _logger.TraceExt("cloning original product begin...");
            var vdpProduct = (Product)sourceProduct.Clone();
            _logger.TraceExt("cloning original product end");

            // Clearing leaves the result with only generated surfaces; the templates are still
            // read from sourceProduct, which is never modified.
            vdpProduct.Surfaces.Clear();

            try
            {
                _logger.TraceExt("building result product surfaces begin...");
                foreach (var surfaceData in data.SurfacesData)
                {
                    // Sets the result order. With bound surfaces [A, B] and data [d1, d2], this
                    // branch gives A-d1, A-d2, B-d1, B-d2, while the else branch gives A-d1, B-d1,
                    // A-d2, B-d2.
                    if (surfaceData.SurfaceBinding.IsSingleBinding || surfaceData.IterateOverSurfacesFirst)
                    {
                        // The binding is enumerated lazily, so its binding errors surface here
                        // inside the try block.
                        foreach (var surface in GetNextOriginalSurface(sourceProduct, surfaceData.SurfaceBinding))
                        {
                            foreach (var itemsData in surfaceData.Data)
                            {
                                var vdpSurface = BuildSurfaceWithItemsData(surface, itemsData, publicImagesFolderPath, userImagesFolderPath);
                                vdpProduct.Surfaces.Add(vdpSurface);
                            }
                        }
                    }
                    else
                    {
                        foreach (var itemsData in surfaceData.Data)
                        {
                            foreach (var surface in GetNextOriginalSurface(sourceProduct, surfaceData.SurfaceBinding))
                            {
                                var vdpSurface = BuildSurfaceWithItemsData(surface, itemsData, publicImagesFolderPath, userImagesFolderPath);
                                vdpProduct.Surfaces.Add(vdpSurface);
                            }
                        }
                    }
                }

                _logger.TraceExt("building result product surfaces end");

                return vdpProduct;
            }
            catch (SurfaceBindingException ex)
            {
                // Only binding errors are wrapped in VdpProductBuilderException; the
                // ArgumentException for a binding with neither names nor indexes passes through
                // unwrapped.
                _logger.ErrorExt(ex, "Unable to build VDP product. Invalid surface binding");
                throw new VdpProductBuilderException("Unable to build VDP product. Invalid surface binding", ex);
            }
            finally
            {
                _logger.TraceExt("end");
            }
        }

        /// <summary>
        /// Keeps the source product's surfaces and applies one set of item data across the whole
        /// clone, so the surface count stays the same.
        /// </summary>
        public async Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            if (sourceProduct == null)
            {
                throw new ArgumentNullException(nameof(sourceProduct));
            }

            if (itemsData == null)
            {
                throw new ArgumentNullException(nameof(itemsData));
            }

            await PreloadExternalImages(itemsData).ConfigureAwait(false);

            var vdpProduct = (Product)sourceProduct.Clone();

            _productHandler.ApplyProductData(vdpProduct, itemsData, publicImagesFolderPath, userImagesFolderPath);

            return vdpProduct;
        }

        /// <summary>
        /// Cloning first keeps the template surface unchanged, so it can be reused for the next
        /// data entry; item values are applied before placeholder values.
        /// </summary>
        private Surface BuildSurfaceWithItemsData(Surface sourceSurface, ItemsData itemsData, string publicImagesFolderPath = null, string userImagesFolderPath = null)
        {
            var vdpSurface = (Surface)sourceSurface.Clone();

            _productHandler.ApplyItemsDataToItems(vdpSurface.AllItems, itemsData.RootItems, publicImagesFolderPath, userImagesFolderPath);
            _productHandler.ApplyPlaceholdersDataToItems(vdpSurface.AllItems, itemsData.Placeholders);

            return vdpSurface;
        }

        /// <summary>
        /// An iterator, so its checks run only when it is enumerated. When both lists are set, all
        /// named surfaces come first and then the indexed ones; for example, names [Back] and
        /// indexes [0] yield the Back surface and then surface 0. The same surface can be yielded
        /// more than once.
        /// </summary>
        private IEnumerable<Surface> GetNextOriginalSurface(Product sourceProduct, SurfaceBinding surfaceBinding)
        {
            if (surfaceBinding.SurfaceIndexes == null && surfaceBinding.SurfaceNames == null)
            {
                throw new ArgumentException("Either Surface Name or Surface Index must be provided in the SurfaceBinding.", nameof(surfaceBinding));
            }

            // If several surfaces share a name, only the first match is used.
            if (surfaceBinding.SurfaceNames != null)
            {
                foreach (var surfaceName in surfaceBinding.SurfaceNames)
                {
                    // An unknown name throws a SurfaceBindingException.
                    var surface = sourceProduct.Surfaces.FirstOrDefault(x => x.Name == surfaceName);
                    if (surface == null)
                    {
                        throw new SurfaceBindingException(string.Format("Surfaces collection does not contain surface with name {0}", surfaceName));
                    }

                    yield return surface;
                }
            }

            // Names alone are enough; a null index list ends the sequence here.
            if (surfaceBinding.SurfaceIndexes == null)
            {
                yield break;
            }

            foreach (var surfaceIndex in surfaceBinding.SurfaceIndexes)
            {
                // An index equal to or past the count is a binding error; for example, with 2
                // surfaces, index 2 throws.
                if (sourceProduct.Surfaces.Count <= surfaceIndex)
                {
                    throw new SurfaceBindingException(string.Format("Surfaces collection does not contain surface with index {0}", surfaceIndex));
                }

                yield return sourceProduct.Surfaces[surfaceIndex];
            }
        }

        #region Preload images

        /// <summary>
        /// A null data set means there is nothing to preload, so callers may pass null without
        /// checking, as VdpService does.
        /// </summary>
        internal async Task PreloadExternalImages(DataSet dataSet)
        {
            if (dataSet == null)
            {
                return;
            }

            var imageUrls = GetImageUrls(dataSet);
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }

        internal async Task PreloadExternalImages(SurfaceData data)
        {
            if (data == null)
            {
                return;
            }

            var imageUrls = GetImageUrls(data.Data);
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }

        internal async Task PreloadExternalImages(ItemsData itemsData)
        {
            if (itemsData == null)
            {
                return;
            }

            var imageUrls = GetImageUrls(itemsData);
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }

        /// <summary>
        /// Flattens the addresses of every ItemsData into one sequence; evaluation is deferred
        /// until the loader enumerates it.
        /// </summary>
        private IEnumerable<string> GetImageUrls(IEnumerable<ItemsData> itemsDataCollection)
        {
            return itemsDataCollection.SelectMany(GetImageUrls);
        }

        private IEnumerable<string> GetImageUrls(DataSet dataSet)
        {
            if (dataSet == null)
            {
                return null;
            }

            var surfacesData = dataSet.SurfacesData;
            if (surfacesData == null)
            {
                return null;
            }

            // Pools the item data of all surfaces into one address sequence.
            return surfacesData.SelectMany(x => x.Data).SelectMany(GetImageUrls);
        }

        /// <summary>
        /// Collects addresses from the root items and from each non-null per-surface collection.
        /// </summary>
        private IEnumerable<string> GetImageUrls(ItemsData itemsData)
        {
            var result = GetImageUrls(itemsData.RootItems);

            if (itemsData.Surfaces != null)
            {
                // Union drops duplicates, so once any surface collection is merged the whole
                // result is distinct; for example, an address in both the root items and a surface
                // appears once. With no surface entries, duplicates among the root items remain.
                result = itemsData.Surfaces.Where(surface => surface.Value != null).Aggregate(result, (current, surface) => current.Union(GetImageUrls(surface.Value)));
            }

            return result;
        }

        /// <summary>
        /// Keeps only non-empty image values that begin with "http", which also matches "https";
        /// other values are not downloaded.
        /// </summary>
        private IEnumerable<string> GetImageUrls(ItemDataCollection itemsData)
        {
            return itemsData.Where(item => !string.IsNullOrEmpty(item.Value.Image) && item.Value.Image.StartsWith("http")).Select(item => item.Value.Image);
        }

        #endregion
    }
}
