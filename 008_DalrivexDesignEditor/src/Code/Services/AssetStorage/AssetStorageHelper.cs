/*
 * Turns the application's settings into connection settings for two remote API clients: the asset
 * storage client and the asset processor client. It reads an optional status code from either
 * client's exception type, and builds an AutoMapper mapper that turns both clients' DTOs into the
 * DesignAtoms DTO types. The class holds no state, so its methods can be called in any order. Each
 * call to InitMapper builds a new mapper.
 */
using System;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using Dalrivex.AssetStorage;
using AutoMapper;

namespace Dalrivex.DesignEditor.Code.Services.AssetStorage
{
    public static class AssetStorageHelper
    {
        /// <summary>
        /// Copies the storage endpoint and key as they are, with no checks, so a missing setting
        /// reaches the client as null.
        /// </summary>
        public static ApiClientConfiguration GetStorageApiClientConfig(IConfiguration configuration)
        {
            return new ApiClientConfiguration()
            {
                ApiUrl = configuration.AssetStorageEndpoint,
                ApiKey = configuration.AssetStorageApiKey                
            };
        }

        /// <summary>
        /// This returns the processor's own ApiClientConfiguration type, which is not the storage
        /// one imported at the top, even though the two share a name. It is filled from the
        /// processor endpoint and key.
        /// </summary>
        public static AssetProcessor.ApiClientConfiguration GetProcessorApiClientConfig(IConfiguration configuration)
        {
            return new AssetProcessor.ApiClientConfiguration()
            {
                ApiUrl = configuration.AssetProcessorEndpoint,
                ApiKey = configuration.AssetProcessorApiKey
            };
        }

        /// <summary>
        /// The storage exception type is tried first and the processor type second. Any other
        /// exception gives null, and so does a client exception wrapped in another exception,
        /// because inner exceptions are not examined.
        /// </summary>
        public static int? GetExceptionStatusCode(Exception ex)
        {
            var storageException = ex as ApiClientException;
            if (storageException != null)
            {
                return storageException?.StatusCode;
            }

            var processorException = ex as AssetProcessor.ApiClientException;
            if (processorException != null)
            {
                return processorException?.StatusCode;
            }

            return default(int?);
        }

        /// <summary>
        /// The configuration is built from scratch each time, so callers that reuse one mapper
        /// avoid paying for that setup again.
        /// </summary>
        public static IMapper InitMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Each AddMaps call registers any AutoMapper profiles in the assembly that holds
                // the given type, on top of the explicit maps above it.
                cfg.CreateMap<Dalrivex.AssetStorage.FolderInfoDto, DesignAtoms.StorageServices.AssetStorage.Dto.Folders.FolderInfoDto>();
                cfg.AddMaps(typeof(DesignAtoms.StorageServices.AssetStorage.Dto.Folders.FolderInfoDto).Assembly);

                cfg.CreateMap<Dalrivex.AssetStorage.FontDto, DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.FontDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.FontMetadata, DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.FontMetadataDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.PagedOfFontDto, DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.PagedOfFontDto>();
                cfg.AddMaps(typeof(DesignAtoms.StorageServices.AssetStorage.Dto.Fonts.FontDto).Assembly);

                // Designs have two source types, one from the processor client and one from the
                // storage client, and both map to the same DesignAtoms DesignDto. Either client's
                // result can therefore be mapped the same way.
                cfg.CreateMap<AssetProcessor.DesignDto, DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.DesignDto, DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.PagedOfDesignDto, DesignAtoms.StorageServices.AssetStorage.Dto.Designs.PagedOfDesignDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.FolderContentOfDesignDto, DesignAtoms.StorageServices.AssetStorage.Dto.Designs.FolderContentOfDesignDto>();
                cfg.AddMaps(typeof(DesignAtoms.StorageServices.AssetStorage.Dto.Designs.DesignDto).Assembly);

                // Images follow the same pattern as designs. The processor and storage versions of
                // the DTO and of both metadata types map to one shared target each.
                cfg.CreateMap<AssetProcessor.ImageDto, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto>();
                cfg.CreateMap<AssetProcessor.ImageMetadata, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageMetadataDto>();
                cfg.CreateMap<AssetProcessor.ImagePageMetadata, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImagePageMetadataDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.ImageDto, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.ImageMetadata, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageMetadataDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.ImagePageMetadata, DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImagePageMetadataDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.PagedOfImageDto, DesignAtoms.StorageServices.AssetStorage.Dto.Images.PagedOfImageDto>();
                cfg.CreateMap<Dalrivex.AssetStorage.FolderContentOfImageDto, DesignAtoms.StorageServices.AssetStorage.Dto.Images.FolderContentOfImageDto>();
                cfg.AddMaps(typeof(DesignAtoms.StorageServices.AssetStorage.Dto.Images.ImageDto).Assembly);
            });

            return config.CreateMapper();
        }
    }
}
