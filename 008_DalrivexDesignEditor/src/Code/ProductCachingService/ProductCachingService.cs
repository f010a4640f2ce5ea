/*
 * Caches built products as files in a file cache, keyed by an MD5 hash of the source templates,
 * the parsing flags from configuration and the font data. CacheProduct writes under a short key
 * from that hash alone, or, when design image names are given, stores the name list in a .dimg
 * file and writes under a full key that also mixes in file ids of those images.
 * FindTemplatesCacheIdAndProduct tries the short key, then rebuilds the full key from the stored
 * list. A file is reused only if its version passes no known-problem pattern, it deserializes and
 * its referenced images still exist; otherwise it is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.Code.Convert;

namespace Dalrivex.DesignEditor.Code.ProductCachingService
{
    public class ProductCachingService : IProductCachingService
    {
        private readonly ITemplateConfigShortcutsService _templateConfigShortcutsService;
        /// <summary>
        /// Default serializer plus the injected ProductJsonConverter, used both for products and
        /// for the design image name lists.
        /// </summary>
        private readonly JsonSerializer _productSerializer;
        private readonly IFileCache _fileCache;
        private readonly IConfiguration _configuration;
        private readonly ISpConfiguration _spConfiguration;
        private readonly ISurfaceTemplateValidator _surfaceTemplateValidator;
        private readonly IFontService _fontService;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private const string _templatesFileExtension = ".pr";
        private const string _designImagesFileExtension = ".dimg";
        /// <summary>
        /// UTF-16 is used for every cached read and write here, so readers and writers of these
        /// files must agree on it.
        /// </summary>
        private readonly Encoding _encoding = Encoding.Unicode;

        /// <summary>
        /// A cached product whose version passes Test on any of these patterns is treated as a miss
        /// and deleted during lookup, so appending a pattern invalidates matching existing entries.
        /// </summary>
        private static readonly IEnumerable<ModelComponentUpgradeConverter.VersionPattern> _productVersionsWithKnownProblems = new[]
        {
            // Population of the ImageItem.Source.Hash property threw an exception at 4.1.18 - 4.1.20
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "4.1.20"),

            // Population of the ImageItem.Source.Hash property threw an exception at 4.1.21 - 4.2.12
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "4.2.12"),

            // Image rotated by 90 and 270 degrees is rendered incorrectly by Render Worker.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "5.8.2"),

            // Text rotated by 90 and 270 degrees is rendered incorrectly by Render Worker.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "5.17.1"),

            // CalendarItem did not contains Uid.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "5.18.1"),

            // Text with text mode other than normal or high was displayed incorrectly.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "5.19.2"),

            // .NET 3.1.x incorrectly settles width of transparent spaces.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "5.31.1"),

            // TextLine in a product may differ from TextLine in Render Worker, 
            // as different versions of .NET Core serialize complex structures some other way that can break it.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "6.0.0"),

            // Surface image temporarily saved by the payment module has unknown source.
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "6.5.1"),
            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "6.5.6"),

            new ModelComponentUpgradeConverter.VersionPattern("3.1.*", "6.5.8"),
        };

        public ProductCachingService(ProductJsonConverter productConverter, ITemplateConfigShortcutsService templateConfigShortcutsService, IFileCache fileCache, 
            IConfiguration configuration, ISpConfiguration spConfiguration, IFontService fontService, ISurfaceTemplateValidator surfaceTemplateValidator)
        {
            _productSerializer = JsonSerializer.CreateDefault();
            _productSerializer.Converters.Add(productConverter);

            _templateConfigShortcutsService = templateConfigShortcutsService;
            _fileCache = fileCache;
            _configuration = configuration;
            _spConfiguration = spConfiguration;
            _fontService = fontService;
            _surfaceTemplateValidator = surfaceTemplateValidator;
        }

        public bool IsProductCached(IEnumerable<BaseTemplate> productTemplates, string userId = null)
        {
            // Runs the full lookup, including deserialization and the image checks, so it costs as
            // much as fetching the product.
            return FindTemplatesCacheId(productTemplates, userId) != null;
        }

        public Tuple<string, Product> FindTemplatesCacheIdAndProduct(IEnumerable<BaseTemplate> productTemplates, string userId = null)
        {
            // Yields the product under cacheId only when it passes _validateTemplatesCacheId; a
            // present but rejected file is removed so later lookups do not hit it again.
            var getProductFromCache = new Func<string, Product>(cacheId =>
            {
                if (_fileCache.FileExists(cacheId))
                {
                    var product = _validateTemplatesCacheId(cacheId);
                    if (product != null)
                    {
                        return product;
                    }

                    _fileCache.RemoveFile(cacheId);
                }

                return null;
            });

            // Short cache 
            var templateHash = GetTemplatesHash(productTemplates, _templateConfigShortcutsService, userId);
            // An empty template list makes GetTemplatesHash return null, which
            // BitConverter.ToString rejects with ArgumentNullException.
            var templateStringHash = HashToString(templateHash);
            var filename = $"{templateStringHash}{_templatesFileExtension}";
            var product = getProductFromCache(filename);
            if (product != null)
            {
                return Tuple.Create(filename, product);
            }

            // Full cache path
            var designImageFilename = $"{templateStringHash}{_designImagesFileExtension}";
            // Without a .dimg list no full entry was written for this hash, so the lookup ends as
            // a miss.
            if (!_fileCache.FileExists(designImageFilename))
                return Tuple.Create<string, Product>(null, null);

            _logger.TraceExt("FindTemplatesCacheIdAndProduct getting cache begin");
            using (var stream = _fileCache.GetReadStream(designImageFilename, false))
            {
                // The full key is rebuilt from file ids of these names under DesignImagesPath, so
                // it matches only while those ids equal the ones computed at caching time.
                var designImageNames = _productSerializer.Deserialize<List<string>>(stream, _encoding);
                var hash = GetFullHashString(templateHash, designImageNames);
                filename = $"{hash}{_templatesFileExtension}";
                product = getProductFromCache(filename);
                if (product != null)
                {
                    return Tuple.Create<string, Product>(filename, product);
                }
            }

            // Reached only when the full key also misses.
            _logger.TraceExt("FindTemplatesCacheIdAndProduct getting cache end");

            return Tuple.Create<string, Product>(null, null);
        }

        public string FindTemplatesCacheId(IEnumerable<BaseTemplate> productTemplates, string userId = null)
        {
            return FindTemplatesCacheIdAndProduct(productTemplates, userId).Item1;
        }

        /// <summary>
        /// Returns the cached product, or null when its version is known to be problematic, an
        /// image source vanished during deserialization, or a referenced image is missing. The
        /// stream is read twice: once as raw JSON for the version, then as a Product.
        /// </summary>
        private Product _validateTemplatesCacheId(string templatesCacheId)
        {
            _logger.TraceExt($"_validateTemplatesCacheId get stream {templatesCacheId}");
            using (var cachedProductStream = _fileCache.GetReadStream(templatesCacheId, false))
            {
                _logger.TraceExt("_validateTemplatesCacheId get stream done");
                // leaveOpen and CloseInput = false keep the underlying stream alive after these
                // readers are disposed, so it can be rewound below.
                using (var sr = new StreamReader(cachedProductStream, _encoding, true, 1024, leaveOpen: true))
                using (var reader = new JsonTextReader(sr) { CloseInput = false })
                {
                    var jObject = JObject.Load(reader);
                    // A file without a version field is tested as version 3.1.1.
                    var cachedProductVersion = jObject["version"]?.ToObject<string>() ?? "3.1.1";
                    if (_productVersionsWithKnownProblems.Any(p => p.Test(cachedProductVersion)))
                        return null;
                }

                // JObject.Load consumed the stream, so it is rewound before the typed
                // deserialization.
                cachedProductStream.Position = 0;
                Product retVal = null;

                try
                {
                    _logger.TraceExt("_validateTemplatesCacheId deserialize begin");
                    retVal = _productSerializer.Deserialize<Product>(cachedProductStream, _encoding);
                    _logger.TraceExt("_validateTemplatesCacheId deserialize end");
                }
                catch (FileStorageFileNotFound)
                {
                    return null; // probably source had been removed while deserializing product
                }

                if (CheckProductImagesExist(retVal) == false)
                    return null;

                // Touches each distinct image storage id so the cache records this use of the
                // product.
                UpdateProductImagesAccessTime(retVal);
                return retVal;
            }
        }

        private void UpdateProductImagesAccessTime(Product product)
        {
            var setLastAccessTime = new Action<string>(storageId =>
            {
                _logger.TraceExt($"UpdateLastAccessTime {storageId}");
                _fileCache.UpdateLastAccessTime(storageId);
            });

            // Covers only image items from GetAllItems, not mockup containers or placeholder
            // contents, which CheckProductImagesExist also inspects.
            product.GetAllItems()
                .OfType<ImageItem>()
                .Select(x => x.Source?.StorageId)
                .Distinct()
                .Where(x => !string.IsNullOrEmpty(x))
                .ForEach(setLastAccessTime);
        }

        /// <summary>
        /// Collects storage ids from preview mockup containers, product items and placeholder
        /// contents, then returns true only if each distinct non-empty id exists in the file cache.
        /// All stops at the first missing file, and a product with no images yields true.
        /// </summary>
        public bool CheckProductImagesExist(Product product)
        {
            var checkFileExistsInFileCache = new Func<string, bool>(storageId =>
            {
                _logger.TraceExt($"CheckProductImagesExist {storageId}");
                return _fileCache.FileExists(storageId);
            });

            var storageIds = new List<string>();

            foreach (var surface in product.Surfaces)
            {
                foreach (var previewMockup in surface.PreviewMockups)
                {
                    // Over and under containers are joined so their items are checked the same
                    // way.
                    var allItemsInMockup = ((IEnumerable<MockupContainer>) previewMockup.OverContainers)
                        .Concat(previewMockup.UnderContainers)
                        .SelectMany(container => container.Items);
                    var imageItems = allItemsInMockup.OfType<ImageItem>();
                    storageIds.AddRange(imageItems.Select(x => x.Source?.StorageId));
                }
            }

            // Check defaults items from the product
            storageIds.AddRange(product.GetAllItems()
                .OfType<ImageItem>()
                .Select(x => x.Source?.StorageId));

            // Check item from placeholders
            storageIds.AddRange(product.GetAllItems()
                .OfType<PlaceholderItem>()
                .Select(p => p.Content)
                .OfType<ImageItem>()
                .Select(x => x.Source?.StorageId));

            // Ids are null for items without a Source; those and empty ids are dropped before
            // checking.
            return storageIds.Distinct()
                .Where(x => !string.IsNullOrEmpty(x))
                .All(checkFileExistsInFileCache);
        }

        /// <summary>
        /// Deserializes directly with none of the version or image checks done by the lookup.
        /// </summary>
        public Product GetCachedProduct(string templatesCacheId)
        {
            using (var productStream = _fileCache.GetReadStream(templatesCacheId, false))
            {
                return _productSerializer.Deserialize<Product>(productStream, _encoding);
            }
        }

        public Product GetCachedProduct(IEnumerable<BaseTemplate> productTemplates, string userId = null)
        {
            var filename = FindTemplatesCacheId(productTemplates, userId);
            if (filename == null)
                return null;

            return GetCachedProduct(filename);
        }

        /// <summary>
        /// Overwrites any existing file under the computed key; the key depends on whether design
        /// image names are supplied.
        /// </summary>
        public void CacheProduct(IEnumerable<BaseTemplate> productTemplates, Product product,
            List<string> designImageNames = null, string userId = null)
        {
            var templateHash = GetTemplatesHash(productTemplates, _templateConfigShortcutsService, userId);
            var templateStringHash = HashToString(templateHash);

            // Short cache only templates
            var filename = $"{templateStringHash}{_templatesFileExtension}";

            // With a null or empty list only the short key is written, and any .dimg file from an
            // earlier call is left as is.
            if (designImageNames != null && designImageNames.Any())
            {
                // Create full cache
                // 1 Save list of source images
                var designImageFilename = $"{templateStringHash}{_designImagesFileExtension}";
                _fileCache.WriteToStream(designImageFilename,
                    stream =>
                    {
                        // The stream handed over by WriteToStream is disposed here once
                        // serialized.
                        using (stream)
                            _productSerializer.Serialize(designImageNames, stream, _encoding);
                    },
                    false);

                // 2 Save product path with hash from templates and list of source images
                var hash = GetFullHashString(templateHash, designImageNames);
                // The product goes under the full key instead of the short one, so the short-key
                // lookup will miss it and rely on the .dimg list.
                filename = $"{hash}{_templatesFileExtension}";
            }

            _fileCache.WriteToStream(filename,
                stream =>
                {
                    using (stream)
                        _productSerializer.Serialize(product, stream, _encoding);
                },
                false);
        }

        /// <summary>
        /// Builds the key input from three byte arrays in order: nine configuration flags as one
        /// byte each (true as 1, false as 0), the validator bytes for the templates and user, then
        /// the font bytes. Changing any flag, template or font changes the key; an empty template
        /// list returns null.
        /// </summary>
        private byte[] GetTemplatesHash(IEnumerable<BaseTemplate> surfaces,
            ITemplateConfigShortcutsService templateConfigShortcutsService, string userId)
        {
            var list = surfaces.ToList();
            if (!list.Any())
                return null;

            // Order of the arrays matters: the flags array first, then validator bytes, then font
            // bytes.
            return Md5Utils.CalculateMD5ByteArray(new[]
                {
                        new []
                        {
                        _configuration.PsdTextBoxWorkaroundEnabled,
                        _configuration.GetDefaultRichTextStyleFromLastChar,
                        _configuration.DefaultPlaceholderCoverModeEnabled,
                        _configuration.RasterizeVectorInSmartFrame,
                        _configuration.UseInDesignLockedState,
                        _configuration.UseInDesignVisibleState,
                        _configuration.UseInDesignPageAsPrintArea,
                        _configuration.LegacyIdmlBleedParsingEnabled,
                        _configuration.FlattenGroups
                        }.Select(System.Convert.ToByte).ToArray()
                }
                .Concat(_surfaceTemplateValidator.GetBytes(list, templateConfigShortcutsService, userId))
                .Concat(new[] { _fontService.GetBytes().ToArray() })
                .ToArray());
        }

        /// <summary>
        /// With no file names this equals the short key string; otherwise the template hash is
        /// combined with file ids of each design image path and hashed again.
        /// </summary>
        private string GetFullHashString(byte[] hashBytes, List<string> filenames)
        {
            if (filenames == null || !filenames.Any())
                return HashToString(hashBytes);

            // Names are resolved against DesignImagesPath, so the same names under another
            // configured path give different ids.
            var paths = filenames.Select(name => Path.Combine(_spConfiguration.DesignImagesPath, name));
            return HashToString(Md5Utils.CalculateMD5ByteArray(new[] {hashBytes}.Concat(paths.Select(Md5Utils.ComputeFileId)).ToList()));
        }

        private static string HashToString(byte[] hash)
        {
            // Strips the separators BitConverter inserts, e.g. bytes 0x0A, 0xFF give "0A-FF" and
            // then "0AFF".
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }

}
