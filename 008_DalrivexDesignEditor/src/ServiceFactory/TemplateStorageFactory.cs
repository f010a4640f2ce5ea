/*
 * Builds the template storage as a composite of a web storage and a main storage. The main storage
 * is either a local one reading design, mockup and image folders, or an asset-storage one scoped
 * to the configured tenant. The asset-storage one is wrapped with memory caching and request
 * counting.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.StorageServicesWrappers;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Autofac;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.Storage.FileCache;
using System;
using Dalrivex.DesignAtoms.StorageServices.Notification;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public class TemplateStorageFactory
    {
        public static ITemplateStorage Create(IComponentContext context)
        {
            var mainTemplateStorage = CreateMainStorage(context);

            var webStorage = CreateWebStorage(context);

            // The web storage is listed before the main storage; how this order is used is up to
            // CompositeTemplateStorage.
            return new CompositeTemplateStorage(new[] { webStorage, mainTemplateStorage });
        }

        private static ITemplateStorage CreateWebStorage(IComponentContext context)
        {
            var imageLoader = context.Resolve<IRemoteImageLoader>();
            var fileCache = context.Resolve<IFileCache>();

            // The web storage depends only on the remote image loader and file cache, so it is
            // present whatever the configuration says.
            return new WebTemplateStorage(imageLoader, fileCache);
        }

        private static ITemplateStorage CreateMainStorage(IComponentContext context)
        {
            var spConfiguration = context.Resolve<ISpConfiguration>();

            // Create local storage
            if (!spConfiguration.AssetStorageTemplates)
            {
                return new LocalTemplateStorage(spConfiguration.DesignFolderPath, spConfiguration.MockupFolderPath,
                    spConfiguration.DesignImagesPath, context.Resolve<IMemoryCachingService>());
            }

            // Create AssetStorage

            if (!spConfiguration.AssetStorageTenantId.HasValue)
                throw new Exception($"TenantId must be set in configuration " +
                                    $"when '{nameof(spConfiguration.AssetStorageTemplates)}' is enabled.");

            var tenantIdNumber = spConfiguration.AssetStorageTenantId.Value;
            // The numeric tenant id is turned into a string because AssetTemplateStorage takes the
            // tenant id as a string.
            var tenantId = tenantIdNumber.ToString();

            var notificationService = context.Resolve<INotificationService>();
            var memoryCachingService = context.Resolve<IMemoryCachingService>();
            var requestCounterService = context.Resolve<IRequestCounterService>();

            // The same memory caching service instance is given to both the inner storage and its
            // wrapper.
            return new AssetTemplateStorageWrapper(
                new AssetTemplateStorage(context.Resolve<IFileCache>(),
                    memoryCachingService,
                    context.Resolve<IAssetStorageService>(),
                    notificationService, tenantId), memoryCachingService, requestCounterService);
        }
    }
}
