/*
 * Builds the user images provider from configuration. With AssetStorageImages off, it uses a local
 * provider over file storage and per-user data paths. Otherwise it requires a tenant id and uses
 * an asset-storage-backed provider.
 */
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.VDP;
using IUserImagesProvider = Dalrivex.DesignAtoms.Services.IUserImagesProvider;
using Autofac;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using System;
using Dalrivex.DesignEditor.Code.ProductCachingService;
using Dalrivex.DesignEditor.Code.Services;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public class UserImagesProviderFactory
    {
        public static IUserImagesProvider Create(IComponentContext context)
        {
            var spConfiguration = context.Resolve<ISpConfiguration>();

            if (!spConfiguration.AssetStorageImages)
            {
                // ISpConfiguration is resolved again here rather than reusing spConfiguration;
                // whether both resolves give the same instance depends on its registration.
                return new LocalUserImagesProvider(context.Resolve<IFileStorage>(), 
                    context.Resolve<ISpConfiguration>(), 
                    context.Resolve<IUserDataPathResolver>(),
                    context.Resolve<IMemoryCachingService>());
            }
            // With asset images enabled and no tenant id, the call throws before any asset service
            // is built.
            if (!spConfiguration.AssetStorageTenantId.HasValue)
                throw new Exception($"'TenantId' must be set in configuration " +
                                    $"when '{nameof(spConfiguration.AssetStorageImages)}' is enabled.");

            // The asset storage service comes from AssetStorageServiceFactory.Create instead of
            // being resolved from the container. The tenant id is passed as its numeric value, not
            // as a string.
            return new Code.StorageUserImagesProvider(
                AssetStorageServiceFactory.Create(context), 
                context.Resolve<IMemoryCachingService>(), 
                context.Resolve<IFileStorage>(), context.Resolve<DesignAtoms.StorageServices.Notification.INotificationService>(),
                spConfiguration.AssetStorageTenantId.Value);
        }
    }
}
