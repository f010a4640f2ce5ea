/*
 * Builds the asset storage service from the Autofac container. It resolves the shared dependencies
 * and creates five API clients, for public fonts, images and designs and for private images and
 * designs, all over one HttpClient and configuration. Those clients feed AssetStorageService,
 * which is then passed, together with the file cache, memory caching and notification services, to
 * CachedImageAssetStorageService. The returned CachedAssetStorageService receives both the plain
 * service and that image-cached one.
 */
using Autofac;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Services.AssetStorage;
using System.Net.Http;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public static class AssetStorageServiceFactory
    {
        public static IAssetStorageService Create(IComponentContext context)
        {
            // A missing tenant id becomes -1, and that same value goes to both services that take
            // a tenant id.
            var tenantId = context.Resolve<ISpConfiguration>().AssetStorageTenantId ?? -1;
            var fileCache = context.Resolve<IFileCache>();
            var cachingService = context.Resolve<IMemoryCachingService>();
            var notificationService = context.Resolve<INotificationService>();
            var httpClient = context.Resolve<HttpClient>();
            var assetStorageConfig = context.Resolve<IConfiguration>();

            var publicFontsApiClient = new PublicFontsApiClient(assetStorageConfig, httpClient);
            var publicImagesApiClient = new PublicImagesApiClient(assetStorageConfig, httpClient);
            var publicDesignsApiClient = new PublicDesignsApiClient(assetStorageConfig, httpClient);
            var privateImagesApiClient = new PrivateImagesApiClient(assetStorageConfig, httpClient);
            var privateDesignsApiClient = new PrivateDesignsApiClient(assetStorageConfig, httpClient);

            // The plain service instance is passed twice, to the image-cached wrapper and to the
            // outer wrapper, so both work on the same object.
            var assetStorageService = new AssetStorageService(fileCache, assetStorageConfig, publicFontsApiClient, publicImagesApiClient, 
                publicDesignsApiClient, privateImagesApiClient, privateDesignsApiClient, tenantId);

            var cachedImageAssetStorageService = new CachedImageAssetStorageService(assetStorageService, fileCache, cachingService,
                 notificationService, tenantId);

            return new CachedAssetStorageService(assetStorageService, cachedImageAssetStorageService);
        }
    }
}
