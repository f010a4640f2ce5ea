/*
 * Builds the font storage chosen by configuration; with the asset-store option on, a tenant id is
 * required.
 */
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Services.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Autofac;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Storage.FileCache;
using System;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    /// <summary>
    /// Picks asset-store fonts (under AssetStorageFontsPath, else the storage root) or local fonts
    /// from configuration.
    /// </summary>
    public class FontStorageFactory
    {
        public static IFontStorage Create(IComponentContext context)
        {
            var spConfiguration = context.Resolve<ISpConfiguration>();

            if (spConfiguration.AssetStorageFonts)
            {
                // The notification service is resolved before the tenant check, so a resolution
                // failure here would be reported ahead of the missing-tenant exception.
                var notificationService = context.Resolve<INotificationService>();

                // A missing tenant id throws here, so a misconfiguration surfaces when fonts are
                // first resolved rather than at startup.
                if (!spConfiguration.AssetStorageTenantId.HasValue)
                    throw new Exception("TenantId must be set in configuration when AssetStorageFonts is enabled.");

                var tenantId = spConfiguration.AssetStorageTenantId.Value;

                return new FontStorage(context.Resolve<IAssetStorageService>(),
                    context.Resolve<IFileCache>(),
                    notificationService,
                    context.Resolve<IMemoryCachingService>(), tenantId,
                    spConfiguration.AssetStorageFontsPath ?? "");
            }

            // Local fonts take only the design-atoms IConfiguration and none of the caching or
            // notification services.
            return new LocalFontStorage(context.Resolve<IConfiguration>());
        }
    }
}
