/*
 * Turns a template product or surface plus variable data into finished products, cloning template
 * surfaces and filling their items with each data record. Every public entry point first preloads
 * all image URLs found in the data into the remote image cache, and only then builds surfaces. The
 * data-set builders route through AddSurfacesToProduct, which uses a surface binding to pick
 * template surfaces and a split mode to decide how the generated surfaces are grouped into one or
 * more products. The synchronous overloads block on the asynchronous ones, and the product handler
 * does the actual writing of item and placeholder values.
 */
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Dalrivex.DesignAtoms.Exceptions;


namespace Dalrivex.DesignAtoms.VDP
{
    public class VdpProductBuilder : IVdpProductBuilder
    {
        private readonly IProductHandler _productHandler;
        private readonly IRemoteImageLoader _remoteImageLoader;
        /// <summary>
        /// One named logger shared by all calls on this instance, used for the begin and end trace
        /// pairs and for binding errors.
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger("VdpProductBuilder");

        /// <summary>
        /// The product handler writes data values into items, and the image loader fills the cache
        /// before any surface is built.
        /// </summary>
        public VdpProductBuilder(IProductHandler productHandler, IRemoteImageLoader remoteImageLoader)
        {
            _productHandler = productHandler;
            _remoteImageLoader = remoteImageLoader;
        }

        /// <inheritdoc />
        public Product BuildProduct(Surface sourceSurface, SurfaceData data)
        {
            return BuildProduct(sourceSurface, data, null);
        }

        /// <inheritdoc />
        public Product BuildProduct(Surface sourceSurface, SurfaceData data, VdpOptions options)
        {
            // Blocks the calling thread until the async build finishes; GetAwaiter().GetResult()
            // rethrows the original exception rather than wrapping it in an AggregateException.
            return BuildProductAsync(sourceSurface, data, options).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public Product BuildProduct(Product sourceProduct, DataSet data)
        {
            return BuildProduct(sourceProduct, data, null);
        }

        /// <inheritdoc />
        public Product BuildProduct(Product sourceProduct, DataSet data, VdpOptions options)
        {
            return BuildProductAsync(sourceProduct, data, options).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public Product BuildProduct(Product sourceProduct, ItemsData itemsData)
        {
            return BuildProduct(sourceProduct, itemsData, null);
        }

        /// <inheritdoc />
        public Product BuildProduct(Product sourceProduct, ItemsData itemsData, VdpOptions options)
        {
            // Unlike the other blocking overloads, this one goes through the ConfigureAwait(false)
            // awaiter, but GetResult still blocks until the task completes.
            return BuildProductAsync(sourceProduct, itemsData, options).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data)
        {
            return BuildProductAsync(sourceSurface, data, null);
        }

        /// <inheritdoc />
        public async Task<Product> BuildProductAsync(Surface sourceSurface, SurfaceData data, VdpOptions options)
        {
            if (sourceSurface == null)
            {
                throw new ArgumentNullException("sourceSurface");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // A non-null SurfaceData is still rejected when its Data is null, because both the
            // preload step and the loop below enumerate it.
            if (data.Data == null)
            {
                throw new ArgumentException("Data property of SurfaceData must be not null.", "data");
            }

            if (!data.Data.Any())
            {
                throw new ArgumentException("SurfaceData Data property must contain at least one ItemDataCollection.", "data");
            }


            // Images are fetched before any cloning, so every surface built below can find its
            // remote images already in the cache.
            await PreloadExternalImages(data).ConfigureAwait(false);

            var result = new Product();
            // Each ItemsData gives one clone of the same source surface, in order. For example,
            // three entries give a product with three surfaces.
            foreach (var itemsData in data.Data)
            {
                var surface = await BuildSurfaceWithItemsData(sourceSurface, itemsData, options).ConfigureAwait(false);
                result.Surfaces.Add(surface);
            }

            return result;
        }

        /// <inheritdoc />
        public Task<Product> BuildProductAsync(Product sourceProduct, DataSet data)
        {
            return BuildProductAsync(sourceProduct, data, null);
        }


        /// <summary>
        /// Same as the data-set BuildProductAsync, but returns every product produced by the split
        /// mode, each paired with the ItemsData that started it.
        /// </summary>
        public async Task<IEnumerable<VdpProductData>> BuildProductsAsync(Product sourceProduct, DataSet data, VdpOptions options, SplitOptions splitOptions)
        {
            if (sourceProduct == null)
            {
                throw new ArgumentNullException("sourceProduct");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (data.SurfacesData == null || data.SurfacesData.Count == 0)
            {
                throw new ArgumentException("SurfacesData property must have at least one item.", "data");
            }

            if (data.SurfacesData.Any(x => x.Data == null))
            {
                throw new ArgumentException("Data property of SurfacesData elements must be not null.", "data");
            }

            // Runs only after the null check above, because SelectMany would fail on a null Data;
            // an input whose entries are all empty is rejected here.
            if (!data.SurfacesData.SelectMany(x => x.Data).Any())
            {
                throw new ArgumentException("SurfacesData Data property must contain at least one ItemDataCollection.", "data");
            }

            _logger.TraceExt("begin", methodName: "BuildProductsAsync");


            _logger.TraceExt("PreloadExternalImages begin...", methodName: "BuildProductsAsync");
            // Preloading sits outside the try, so a download failure propagates unwrapped and the
            // closing "end" trace is not written.
            await PreloadExternalImages(data).ConfigureAwait(false);
            _logger.TraceExt("PreloadExternalImages end...", methodName: "BuildProductsAsync");


            try
            {
                _logger.TraceExt("building result product surfaces begin...", methodName: "BuildProductsAsync");
                var products = await AddSurfacesToProduct(data, sourceProduct, options, splitOptions).ConfigureAwait(false);
                _logger.TraceExt("building result product surfaces end", methodName: "BuildProductsAsync");

                return products;
            }
            catch (SurfaceBindingException ex)
            {
                _logger.ErrorExt(ex, "Unable to build VDP product. Invalid surface binding");
                throw new VdpProductBuilderException("Unable to build VDP product. Invalid surface binding", ex);
            }
            finally
            {
                _logger.TraceExt("end", methodName: "BuildProductsAsync");
            }
        }

        /// <summary>
        /// Builds a single product containing the surfaces generated for all items of the data set.
        /// </summary>
        /// <param name="sourceProduct"></param>
        /// <param name="data"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<Product> BuildProductAsync(Product sourceProduct, DataSet data, VdpOptions options)
        {
            if (sourceProduct == null)
            {
                throw new ArgumentNullException("sourceProduct");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (data.SurfacesData == null || data.SurfacesData.Count == 0)
            {
                throw new ArgumentException("SurfacesData property must have at least one item.", "data");
            }

            if (data.SurfacesData.Any(x => x.Data == null))
            {
                throw new ArgumentException("Data property of SurfacesData elements must be not null.", "data");
            }

            if (!data.SurfacesData.SelectMany(x => x.Data).Any())
            {
                throw new ArgumentException("SurfacesData Data property must contain at least one ItemDataCollection.", "data");
            }

            _logger.TraceExt("begin", methodName: "BuildProductAsync");
            
            _logger.TraceExt("PreloadExternalImages begin...", methodName: "BuildProductAsync");
            await PreloadExternalImages(data).ConfigureAwait(false);
            _logger.TraceExt("PreloadExternalImages end...", methodName: "BuildProductAsync");
            
            try
            {
                _logger.TraceExt("building result product surfaces begin...", methodName: "BuildProductAsync");
                // With SplitOptions.None, AddSurfacesToProduct creates exactly one product before
                // its loop and never creates another, so First() below is that product and holds
                // every generated surface.
                var products = await AddSurfacesToProduct(data, sourceProduct, options, SplitOptions.None).ConfigureAwait(false);
                _logger.TraceExt("building result product surfaces end", methodName: "BuildProductAsync");

                return products.First().Product;
            }
            catch (SurfaceBindingException ex)
            {
                _logger.ErrorExt(ex, "Unable to build VDP product. Invalid surface binding");
                throw new VdpProductBuilderException("Unable to build VDP product. Invalid surface binding", ex);
            }
            finally
            {
                _logger.TraceExt("end", methodName: "BuildProductAsync");
            }
        }

        /// <summary>
        /// Walks every SurfaceData in order, builds one filled surface per pairing of bound
        /// template surface and ItemsData, and appends it to the current output product. The split
        /// mode controls when a new output product starts. None starts one up front, SurfaceData
        /// starts one per SurfaceData entry, and ItemsData starts one per ItemsData.
        /// </summary>
        private async Task<IEnumerable<VdpProductData>> AddSurfacesToProduct(DataSet data, Product sourceProduct, VdpOptions options, SplitOptions splitOptions)
        {
            var result = new List<VdpProductData>();
            VdpProductData currentProduct = null;

            // Each new product is a clone of the source with its surfaces removed, and it is added
            // to the result at once. Surfaces added later through currentProduct therefore show up
            // in the returned list.
            Func<ItemsData, VdpProductData> getNextProduct = (firstItemsData) =>
            {
                var product = (Product)sourceProduct.Clone();
                product.Surfaces.Clear();

                var vdpProductData = new VdpProductData(product, firstItemsData);

                result.Add(vdpProductData);

                return vdpProductData;
            };

            if (splitOptions == SplitOptions.None)
            {
                // Under None, the single product is keyed by the first ItemsData of the first
                // SurfaceData, which the caller's validation guarantees exists.
                currentProduct = getNextProduct(data.SurfacesData.First().Data.First());
            }

            foreach (var surfaceData in data.SurfacesData)
            {
                if (splitOptions == SplitOptions.SurfaceData)
                {
                    currentProduct = getNextProduct(surfaceData.Data.First());
                }

                // These are two iteration orders. With binding [A, B] and data [d1, d2],
                // surfaces-first gives A·d1, A·d2, B·d1, B·d2. The other branch gives A·d1, B·d1,
                // A·d2, B·d2. Under the ItemsData split, surfaces-first therefore starts a new
                // product for every surface and item pair (four here), while the other branch
                // gives one product per item holding both A and B.
                if (surfaceData.SurfaceBinding.IsSingleBinding || surfaceData.IterateOverSurfacesFirst)
                {
                    // GetNextOriginalSurface is a lazy iterator, so a bad name or index throws
                    // only when it is reached. Surfaces built from earlier bindings have already
                    // been added to products by then.
                    foreach (var sourceSurface in GetNextOriginalSurface(sourceProduct, surfaceData.SurfaceBinding))
                    {
                        foreach (var itemsData in surfaceData.Data)
                        {
                            if (splitOptions == SplitOptions.ItemsData)
                            {
                                currentProduct = getNextProduct(itemsData);
                            }

                            // Reached only when splitOptions is none of None, SurfaceData or
                            // ItemsData, because then nothing ever assigns currentProduct.
                            if (currentProduct == null)
                            {
                                throw new InvalidOperationException($@"Current product wasn't initialized. SplitOptions = {splitOptions}");
                            }

                            var surface = await BuildSurfaceWithItemsData(sourceSurface, itemsData, options).ConfigureAwait(false);
                            currentProduct.Product.Surfaces.Add(surface);
                        }
                    }
                }
                else
                {
                    foreach (var itemsData in surfaceData.Data)
                    {
                        if (splitOptions == SplitOptions.ItemsData)
                        {
                            currentProduct = getNextProduct(itemsData);
                        }

                        foreach (var sourceSurface in GetNextOriginalSurface(sourceProduct, surfaceData.SurfaceBinding))
                        {
                            if (currentProduct == null)
                            {
                                throw new InvalidOperationException($@"Current product wasn't initialized. SplitOptions = {splitOptions}");
                            }

                            var surface = await BuildSurfaceWithItemsData(sourceSurface, itemsData, options).ConfigureAwait(false);
                            currentProduct.Product.Surfaces.Add(surface);
                        }
                    }
                }
            }

            // The products are returned in the order they were created, which follows the
            // SurfaceData order and then the iteration order chosen above.
            return result;
        }

        /// <inheritdoc />
        public Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData)
        {
            return BuildProductAsync(sourceProduct, itemsData, null);
        }

        /// <inheritdoc />
        public async Task<Product> BuildProductAsync(Product sourceProduct, ItemsData itemsData, VdpOptions options)
        {
            if (sourceProduct == null)
            {
                throw new ArgumentNullException("sourceProduct");
            }

            if (itemsData == null)
            {
                throw new ArgumentNullException("itemsData");
            }

            await PreloadExternalImages(itemsData).ConfigureAwait(false);

            var result = (Product)sourceProduct.Clone();

            await _productHandler.ApplyProductData(result, itemsData, options).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Each call works on a fresh clone, so the template surface is never modified and can be
        /// reused for every data record.
        /// </summary>
        private async Task<Surface> BuildSurfaceWithItemsData(Surface sourceSurface, ItemsData itemsData, VdpOptions options)
        {
            var surface = (Surface)sourceSurface.Clone();

            // When options is null, data goes to all items; when ApplyDataToVariablesOnly is set,
            // only items picked by the variables-only filter are collected.
            var allItemsOptions = new GetAllItemsOptions { IncludeVariablesOnly = options?.ApplyDataToVariablesOnly ?? false };
            var allItems = surface.GetAllItems(allItemsOptions).ToList();

            // Item values are applied before placeholder data, and both steps work on the same
            // materialized item list.
            await _productHandler.ApplyItemsDataToItems(allItems, itemsData.RootItems).ConfigureAwait(false);
            _productHandler.ApplyPlaceholdersDataToItems(allItems, itemsData.Placeholders);

            return surface;
        }

        /// <summary>
        /// Because this is an iterator, even the argument check below runs only on the first
        /// MoveNext, not when the method is called. Names are yielded first and then indexes, so a
        /// binding with both gives surfaces from both lists. Repeated names or indexes yield the
        /// same surface again.
        /// </summary>
        private IEnumerable<Surface> GetNextOriginalSurface(Product sourceProduct, SurfaceBinding surfaceBinding)
        {
            if (surfaceBinding.SurfaceIndexes == null && surfaceBinding.SurfaceNames == null)
            {
                throw new ArgumentException("Either Surface Name or Surface Index must be provided in the SurfaceBinding.", "surfaceBinding");
            }

            if (surfaceBinding.SurfaceNames != null)
            {
                foreach (var surfaceName in surfaceBinding.SurfaceNames)
                {
                    // A name with no matching surface raises SurfaceBindingException.
                    var namedSurface = sourceProduct.Surfaces.FirstOrDefault(x => x.Name == surfaceName);
                    if (namedSurface == null)
                    {
                        throw new SurfaceBindingException(string.Format("Surfaces collection does not contain surface with name {0}", surfaceName));
                    }

                    yield return namedSurface;
                }
            }

            if (surfaceBinding.SurfaceIndexes != null)
            {
                foreach (var index in surfaceBinding.SurfaceIndexes)
                {
                    // Only the upper bound is checked here. For example, with three surfaces,
                    // index 3 fails because Count 3 <= 3, while index 2 is yielded.
                    if (sourceProduct.Surfaces.Count <= index)
                    {
                        throw new SurfaceBindingException(string.Format("Surfaces collection does not contain surface with index {0}", index));
                    }

                    yield return sourceProduct.Surfaces[index];
                }
            }
        }

        /// <summary>
        /// A null argument returns without contacting the loader. Otherwise every image URL found
        /// anywhere in the data set is handed to the cache in one call.
        /// </summary>
        internal async Task PreloadExternalImages(DataSet dataSet)
        {
            if (dataSet == null)
            {
                return;
            }

            var imageUrls = dataSet.GetImageUrls();
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }

        internal async Task PreloadExternalImages(SurfaceData data)
        {
            if (data == null)
            {
                return;
            }

            // Relies on the caller having rejected a null Data; only the ItemDataCollection list
            // is scanned for URLs.
            var imageUrls = data.Data.GetImageUrls();
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }

        internal async Task PreloadExternalImages(ItemsData itemsData)
        {
            if (itemsData == null)
            {
                return;
            }

            // Covers only the URLs inside this one ItemsData, the same scope that the product
            // handler later applies.
            var imageUrls = itemsData.GetImageUrls();
            await _remoteImageLoader.DownloadImagesToCacheAsync(imageUrls).ConfigureAwait(false);
        }
    }
}
