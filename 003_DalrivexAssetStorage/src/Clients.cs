using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrivex.AssetStorage
{
    /// <summary>
    /// Client of the public fonts of a tenant.
    /// </summary>
    public class FontsApiClient : AssetsApiClientBase<FontDto, FolderContentOfFontDto, CollectionContentOfFontDto>, IFontsApiClient
    {
        public FontsApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/storage/v1/fonts")
        {
        }

        public Task<FontDto> CreateAsync(int? tenantId = null, string metadata_postscriptName = null, string metadata_family = null, string metadata_style = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return CreateCoreAsync(tenantId, null, Form(P("metadata.postscriptName", metadata_postscriptName), P("metadata.family", metadata_family), P("metadata.style", metadata_style), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<PagedOfFontDto> GetAllAsync(CollectionAdapter<string> postscriptNames = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCoreAsync<PagedOfFontDto>(path, includeSubfolders, skip, take, sorting, search, customFields, tenantId, null, cancellationToken, P("postscriptNames", postscriptNames));
        }

        public Task<FontDto> UpdateAsync(string id, int? tenantId = null, string metadata_postscriptName = null, string metadata_family = null, string metadata_style = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, null, Form(P("metadata.postscriptName", metadata_postscriptName), P("metadata.family", metadata_family), P("metadata.style", metadata_style), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<FontDto> GetAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FontDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return CopyCoreAsync(id, path, name, strategy, tenantId, null, cancellationToken);
        }

        public Task<FontDto> DeleteAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFileCoreAsync(id, attachment, tenantId, null, cancellationToken);
        }

        public Task<FontDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return AddPreviewCoreAsync(id, tenantId, null, name, @namespace, width, height, format, file, cancellationToken);
        }

        public Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("copy", body, tenantId, null, cancellationToken);
        }

        public Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("delete", body, tenantId, null, cancellationToken);
        }

        public Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-parent-folder", body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCollectionsCoreAsync(tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateCollectionCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<CollectionContentOfFontDto> GetCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateCollectionCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FolderContentOfFontDto> GetFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateFolderCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateFolderCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllFoldersCoreAsync(tenantId, null, cancellationToken);
        }
    }

    /// <summary>
    /// Client of the public images of a tenant.
    /// </summary>
    public class ImagesApiClient : AssetsApiClientBase<ImageDto, FolderContentOfImageDto, CollectionContentOfImageDto>, IImagesApiClient
    {
        public ImagesApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/storage/v1/images")
        {
        }

        public Task<ImageDto> CreateAsync(int? tenantId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return CreateCoreAsync(tenantId, null, Form(P("metadata.isVector", metadata_isVector), P("metadata.width", metadata_width), P("metadata.height", metadata_height), P("metadata.format", metadata_format), P("metadata.dpiX", metadata_dpiX), P("metadata.dpiY", metadata_dpiY), P("metadata.pages", metadata_pages), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<PagedOfImageDto> GetAllAsync(string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCoreAsync<PagedOfImageDto>(path, includeSubfolders, skip, take, sorting, search, customFields, tenantId, null, cancellationToken);
        }

        public Task<ImageDto> UpdateAsync(string id, int? tenantId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, null, Form(P("metadata.isVector", metadata_isVector), P("metadata.width", metadata_width), P("metadata.height", metadata_height), P("metadata.format", metadata_format), P("metadata.dpiX", metadata_dpiX), P("metadata.dpiY", metadata_dpiY), P("metadata.pages", metadata_pages), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<ImageDto> GetAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<ImageDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return CopyCoreAsync(id, path, name, strategy, tenantId, null, cancellationToken);
        }

        public Task<ImageDto> DeleteAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFileCoreAsync(id, attachment, tenantId, null, cancellationToken);
        }

        public Task<ImageDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return AddPreviewCoreAsync(id, tenantId, null, name, @namespace, width, height, format, file, cancellationToken);
        }

        public Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("copy", body, tenantId, null, cancellationToken);
        }

        public Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("delete", body, tenantId, null, cancellationToken);
        }

        public Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-parent-folder", body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCollectionsCoreAsync(tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateCollectionCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<CollectionContentOfImageDto> GetCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateCollectionCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FolderContentOfImageDto> GetFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateFolderCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateFolderCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllFoldersCoreAsync(tenantId, null, cancellationToken);
        }
    }

    /// <summary>
    /// Client of the public designs of a tenant.
    /// </summary>
    public class DesignsApiClient : AssetsApiClientBase<DesignDto, FolderContentOfDesignDto, CollectionContentOfDesignDto>, IDesignsApiClient
    {
        public DesignsApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/storage/v1/designs")
        {
        }

        public Task<DesignDto> CreateAsync(int? tenantId = null, string id = null, CollectionAdapter<DesignFontMetadata> metadata_fonts = null, CollectionAdapter<DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return CreateCoreAsync(tenantId, null, Form(P("id", id), P("metadata.fonts", metadata_fonts), P("metadata.surfaces", metadata_surfaces), P("metadata.hasDataSchema", metadata_hasDataSchema), P("metadata.dataSchemaId", metadata_dataSchemaId), P("metadata.dataSchemaName", metadata_dataSchemaName), P("hasProblems", hasProblems), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<PagedOfDesignDto> GetAllAsync(string dataSchemaId = null, string fontPostScriptName = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCoreAsync<PagedOfDesignDto>(path, includeSubfolders, skip, take, sorting, search, customFields, tenantId, null, cancellationToken, P("dataSchemaId", dataSchemaId), P("fontPostScriptName", fontPostScriptName));
        }

        public Task<DesignDto> UpdateAsync(string id, int? tenantId = null, CollectionAdapter<DesignFontMetadata> metadata_fonts = null, CollectionAdapter<DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, null, Form(P("metadata.fonts", metadata_fonts), P("metadata.surfaces", metadata_surfaces), P("metadata.hasDataSchema", metadata_hasDataSchema), P("metadata.dataSchemaId", metadata_dataSchemaId), P("metadata.dataSchemaName", metadata_dataSchemaName), P("hasProblems", hasProblems), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<DesignDto> GetAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<DesignDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return CopyCoreAsync(id, path, name, strategy, tenantId, null, cancellationToken);
        }

        public Task<DesignDto> DeleteAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFileCoreAsync(id, attachment, tenantId, null, cancellationToken);
        }

        public Task<DesignDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return AddPreviewCoreAsync(id, tenantId, null, name, @namespace, width, height, format, file, cancellationToken);
        }

        public Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("copy", body, tenantId, null, cancellationToken);
        }

        public Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("delete", body, tenantId, null, cancellationToken);
        }

        public Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-parent-folder", body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCollectionsCoreAsync(tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateCollectionCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<CollectionContentOfDesignDto> GetCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateCollectionCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCollectionCoreAsync(id, tenantId, null, cancellationToken);
        }

        public Task<FolderContentOfDesignDto> GetFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateFolderCoreAsync(body, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return DeleteFolderCoreAsync(fullPath, tenantId, null, cancellationToken);
        }

        public Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateFolderCoreAsync(id, body, tenantId, null, cancellationToken);
        }

        public Task<ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return GetAllFoldersCoreAsync(tenantId, null, cancellationToken);
        }
    }

    /// <summary>
    /// Client of the images a user of a tenant owns.
    /// </summary>
    public class PrivateImagesApiClient : AssetsApiClientBase<ImageDto, FolderContentOfImageDto, CollectionContentOfImageDto>, IPrivateImagesApiClient
    {
        public PrivateImagesApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/storage/v1/private-images")
        {
        }

        public Task<PagedOfImageDto> GetAllAsync(string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCoreAsync<PagedOfImageDto>(path, includeSubfolders, skip, take, sorting, search, customFields, tenantId, userId, cancellationToken);
        }

        public Task<ImageDto> CreateAsync(int? tenantId = null, string userId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return CreateCoreAsync(tenantId, userId, Form(P("metadata.isVector", metadata_isVector), P("metadata.width", metadata_width), P("metadata.height", metadata_height), P("metadata.format", metadata_format), P("metadata.dpiX", metadata_dpiX), P("metadata.dpiY", metadata_dpiY), P("metadata.pages", metadata_pages), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<ImageDto> UpdateAsync(string id, int? tenantId = null, string userId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, userId, Form(P("metadata.isVector", metadata_isVector), P("metadata.width", metadata_width), P("metadata.height", metadata_height), P("metadata.format", metadata_format), P("metadata.dpiX", metadata_dpiX), P("metadata.dpiY", metadata_dpiY), P("metadata.pages", metadata_pages), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<ImageDto> GetAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<ImageDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return CopyCoreAsync(id, path, name, strategy, tenantId, userId, cancellationToken);
        }

        public Task<ImageDto> DeleteAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetFileCoreAsync(id, attachment, tenantId, userId, cancellationToken);
        }

        public Task<ImageDto> AddPreviewAsync(string id, int? tenantId = null, string userId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return AddPreviewCoreAsync(id, tenantId, userId, name, @namespace, width, height, format, file, cancellationToken);
        }

        public Task BatchCopyAsync(int? tenantId = null, string userId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("copy", body, tenantId, userId, cancellationToken);
        }

        public Task BatchDeleteAsync(int? tenantId = null, string userId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("delete", body, tenantId, userId, cancellationToken);
        }

        public Task BatchUpdateOwnerAsync(string oldUserId = null, int? tenantId = null, string userId = null, BatchUpdateOwnerInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-owner", body, tenantId, userId, cancellationToken, oldUserId);
        }

        public Task BatchUpdateParentFolderAsync(int? tenantId = null, string userId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-parent-folder", body, tenantId, userId, cancellationToken);
        }

        public Task<ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCollectionsCoreAsync(tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, string userId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateCollectionCoreAsync(body, tenantId, userId, cancellationToken);
        }

        public Task<CollectionContentOfImageDto> GetCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetCollectionCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, string userId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateCollectionCoreAsync(id, body, tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCollectionCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<FolderContentOfImageDto> GetFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetFolderCoreAsync(fullPath, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> CreateFolderAsync(int? tenantId = null, string userId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateFolderCoreAsync(body, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteFolderCoreAsync(fullPath, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, string userId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateFolderCoreAsync(id, body, tenantId, userId, cancellationToken);
        }

        public Task<ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllFoldersCoreAsync(tenantId, userId, cancellationToken);
        }
    }

    /// <summary>
    /// Client of the designs a user of a tenant owns.
    /// </summary>
    public class PrivateDesignsApiClient : AssetsApiClientBase<DesignDto, FolderContentOfDesignDto, CollectionContentOfDesignDto>, IPrivateDesignsApiClient
    {
        public PrivateDesignsApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/storage/v1/private-designs")
        {
        }

        public Task<PagedOfDesignDto> GetAllAsync(string dataSchemaId = null, string fontPostScriptName = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCoreAsync<PagedOfDesignDto>(path, includeSubfolders, skip, take, sorting, search, customFields, tenantId, userId, cancellationToken, P("dataSchemaId", dataSchemaId), P("fontPostScriptName", fontPostScriptName));
        }

        public Task<DesignDto> CreateAsync(int? tenantId = null, string userId = null, string id = null, CollectionAdapter<DesignFontMetadata> metadata_fonts = null, CollectionAdapter<DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return CreateCoreAsync(tenantId, userId, Form(P("id", id), P("metadata.fonts", metadata_fonts), P("metadata.surfaces", metadata_surfaces), P("metadata.hasDataSchema", metadata_hasDataSchema), P("metadata.dataSchemaId", metadata_dataSchemaId), P("metadata.dataSchemaName", metadata_dataSchemaName), P("hasProblems", hasProblems), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<DesignDto> UpdateAsync(string id, int? tenantId = null, string userId = null, CollectionAdapter<DesignFontMetadata> metadata_fonts = null, CollectionAdapter<DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, userId, Form(P("metadata.fonts", metadata_fonts), P("metadata.surfaces", metadata_surfaces), P("metadata.hasDataSchema", metadata_hasDataSchema), P("metadata.dataSchemaId", metadata_dataSchemaId), P("metadata.dataSchemaName", metadata_dataSchemaName), P("hasProblems", hasProblems), P("file", file), P("path", path), P("name", name), P("customFields", customFields)), cancellationToken);
        }

        public Task<DesignDto> GetAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<DesignDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return CopyCoreAsync(id, path, name, strategy, tenantId, userId, cancellationToken);
        }

        public Task<DesignDto> DeleteAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetFileCoreAsync(id, attachment, tenantId, userId, cancellationToken);
        }

        public Task<DesignDto> AddPreviewAsync(string id, int? tenantId = null, string userId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return AddPreviewCoreAsync(id, tenantId, userId, name, @namespace, width, height, format, file, cancellationToken);
        }

        public Task BatchCopyAsync(int? tenantId = null, string userId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("copy", body, tenantId, userId, cancellationToken);
        }

        public Task BatchDeleteAsync(int? tenantId = null, string userId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("delete", body, tenantId, userId, cancellationToken);
        }

        public Task BatchUpdateOwnerAsync(string oldUserId = null, int? tenantId = null, string userId = null, BatchUpdateOwnerInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-owner", body, tenantId, userId, cancellationToken, oldUserId);
        }

        public Task BatchUpdateParentFolderAsync(int? tenantId = null, string userId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default)
        {
            return BatchCoreAsync("update-parent-folder", body, tenantId, userId, cancellationToken);
        }

        public Task<ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllCollectionsCoreAsync(tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, string userId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateCollectionCoreAsync(body, tenantId, userId, cancellationToken);
        }

        public Task<CollectionContentOfDesignDto> GetCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetCollectionCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, string userId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateCollectionCoreAsync(id, body, tenantId, userId, cancellationToken);
        }

        public Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteCollectionCoreAsync(id, tenantId, userId, cancellationToken);
        }

        public Task<FolderContentOfDesignDto> GetFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetFolderCoreAsync(fullPath, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> CreateFolderAsync(int? tenantId = null, string userId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return CreateFolderCoreAsync(body, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return DeleteFolderCoreAsync(fullPath, tenantId, userId, cancellationToken);
        }

        public Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, string userId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default)
        {
            return UpdateFolderCoreAsync(id, body, tenantId, userId, cancellationToken);
        }

        public Task<ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetAllFoldersCoreAsync(tenantId, userId, cancellationToken);
        }
    }
}
