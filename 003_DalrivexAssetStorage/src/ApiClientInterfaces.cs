namespace Dalrivex.AssetStorage
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IDataSetsApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DataSetDto> CreateAsync(int? tenantId = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, int? metadata_rowCount = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PagedOfDataSetDto> GetAllAsync(string dataSchemaId = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DataSetDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DataSetDto> UpdateAsync(string id, int? tenantId = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, int? metadata_rowCount = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DataSetDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DataSetDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionContentOfDataSetDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContentOfDataSetDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IDesignsApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> CreateAsync(int? tenantId = null, string id = null, CollectionAdapter <DesignFontMetadata> metadata_fonts = null, CollectionAdapter <DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PagedOfDesignDto> GetAllAsync(string dataSchemaId = null, string fontPostScriptName = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> UpdateAsync(string id, int? tenantId = null, CollectionAdapter <DesignFontMetadata> metadata_fonts = null, CollectionAdapter <DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionContentOfDesignDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContentOfDesignDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IFolderNotification : IAssetStorageNotification<FolderDto>
    {
        string FolderContentType { get; set; }
    }

    public interface IFontValidationRequest : IAssetStorageRequest
    {
        int TenantId { get; set; }

        FontDto Dto { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IFontsApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> CreateAsync(int? tenantId = null, string metadata_postscriptName = null, string metadata_family = null, string metadata_style = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PagedOfFontDto> GetAllAsync(CollectionAdapter <string> postscriptNames = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> UpdateAsync(string id, int? tenantId = null, string metadata_postscriptName = null, string metadata_family = null, string metadata_style = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FontDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionContentOfFontDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContentOfFontDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IImagesApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> CreateAsync(int? tenantId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter <ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PagedOfImageDto> GetAllAsync(string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> UpdateAsync(string id, int? tenantId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter <ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImageDto> AddPreviewAsync(string id, int? tenantId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionContentOfImageDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContentOfImageDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IPreviewsApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PreviewDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IPrivateDesignNotification : IAssetStorageNotification<DesignDto>
    {
        string OwnerId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IPrivateDesignsApiClient : IApiClientBase
    {
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PagedOfDesignDto> GetAllAsync(string dataSchemaId = null, string fontPostScriptName = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> CreateAsync(int? tenantId = null, string userId = null, string id = null, CollectionAdapter <DesignFontMetadata> metadata_fonts = null, CollectionAdapter <DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> GetAsync(string id, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> UpdateAsync(string id, int? tenantId = null, string userId = null, CollectionAdapter <DesignFontMetadata> metadata_fonts = null, CollectionAdapter <DesignSurfaceMetadata> metadata_surfaces = null, bool? metadata_hasDataSchema = null, string metadata_dataSchemaId = null, string metadata_dataSchemaName = null, bool? hasProblems = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> DeleteAsync(string id, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DesignDto> AddPreviewAsync(string id, int? tenantId = null, string userId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, string userId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, string userId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateOwnerAsync(string oldUserId = null, int? tenantId = null, string userId = null, BatchUpdateOwnerInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, string userId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, string userId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionContentOfDesignDto> GetCollectionAsync(string id, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, string userId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContentOfDesignDto> GetFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, string userId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, string userId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);

        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, string userId = null, System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IPrivateFolderNotification : IAssetStorageNotification<FolderDto>
    {
        string FolderContentType { get; set; }
    }

    public interface IPrivateImageNotification : IAssetStorageNotification<ImageDto>
    {
        string OwnerId { get; set; }
    }
}
