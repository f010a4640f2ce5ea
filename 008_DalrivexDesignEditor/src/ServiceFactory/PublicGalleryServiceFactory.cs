/*
 * Builds the public gallery service from configuration. With AssetStoragePublicGallery set, it
 * uses the asset-storage service and only the root category name. Otherwise it builds a local
 * gallery from folder paths, category names, the app URL and the file cache.
 */
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Services.AssetStorage;
using Autofac;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public class PublicGalleryServiceFactory
    {
        public static IPublicGalleryService Create(IComponentContext context)
        {
            var spConfiguration = context.Resolve<ISpConfiguration>();
            // The metadata cache is resolved before the branch because both gallery
            // implementations use it.
            var metaDataCache = context.Resolve<IMetaDataCache>();

            if (spConfiguration.AssetStoragePublicGallery)
            {
                // The asset-storage gallery ignores PublicGalleryFolderPath, AllCategoryName,
                // AppUrl and the subfolder setting.
                return new PublicGalleryService(metaDataCache, context.Resolve<IAssetStorageService>(), 
                    spConfiguration.RootCategoryName);
            }

            var categoriesManager = context.Resolve<ICategoriesManager>();
            var fileCache = context.Resolve<IFileCache>();
            var fileCacheImageParamsReader = context.Resolve<IFileCacheImageParamsReader>();

            // The gallery is always the public one; the last argument is true unless
            // OnlyFirstLevelSubfoldersInitialization is set, and a null setting also counts as
            // true.
            var publicGalleryService = new LocalPublicGalleryService(categoriesManager, metaDataCache, fileCache, fileCacheImageParamsReader,
                spConfiguration.PublicGalleryFolderPath, spConfiguration.RootCategoryName, spConfiguration.AllCategoryName,
                spConfiguration.AppUrl, isPublicGallery: true, spConfiguration.OnlyFirstLevelSubfoldersInitialization == false);

            return publicGalleryService;
        }
    }
}
