/*
 * Decorates the asset template storage so that each call is timed under the name
 * "AssetTemplateStorage". Existence checks are also cached briefly, to avoid repeated storage
 * lookups for the same type and name.
 */
using System;
using System.IO;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using System.Runtime.Caching;

namespace Dalrivex.DesignEditor.Code.StorageServicesWrappers
{
    public class AssetTemplateStorageWrapper : BaseMeasureWrapper, ITemplateStorage
    {
        private readonly AssetTemplateStorage _templateStorage;
        private readonly ICache<bool?> _isExistsCache;

        public AssetTemplateStorageWrapper(AssetTemplateStorage templateStorage, IMemoryCachingService memoryCachingService, IRequestCounterService requestCounterService) : base (requestCounterService, "AssetTemplateStorage")
        {
            _templateStorage = templateStorage;
            // The two-second sliding policy means that frequent checks of the same key keep the
            // cached answer alive for as long as it keeps being requested.
            var cachePolicy = new CacheItemPolicy { SlidingExpiration = TimeSpan.FromSeconds(2) };
            _isExistsCache = memoryCachingService.GetCache<bool?>("AssetTemplateStorageWrapper", cachePolicy);
        }

        public Stream GetStream(TemplateImageType type, string name)
        {
            return ExecuteWithMeasure("GetStream", $"type: {type}, name: {name}", () => _templateStorage.GetStream(type, name));
        }

        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            return ExecuteWithMeasure("GetMetadata", $"type: {type}, name: {name}", () => _templateStorage.GetMetadata(type, name));
        }

        public bool IsExists(TemplateImageType type, string name)
        {
            // The key includes both the type and the name, so the same name under different image
            // types is cached separately.
            var key = $"(type: {type}; name: {name})"; 
            var isExists = _isExistsCache.Get(key);
            // The cache holds bool?, so null means a cache miss while a stored false still counts
            // as a hit.
            if (isExists != null) return isExists.Value;

            isExists = ExecuteWithMeasure("IsExists", $"type: {type}, name: {name}", () => _templateStorage.IsExists(type, name));
            // Negative answers are cached as well, so a file added within the expiry window may be
            // reported missing until the entry expires.
            _isExistsCache.Set(key, isExists);

            return isExists.Value;
        }
    }
}
