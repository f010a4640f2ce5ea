using System.Threading;

namespace Dalrivex.AssetStorage
{
    #pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
    #pragma warning disable 1591 // Disable missing XML comment warnings for the generated client code

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
	public interface IPrivateImagesApiClient : IApiClientBase
	{
		System.Threading.Tasks.Task<PagedOfImageDto> GetAllAsync(string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> CreateAsync(int? tenantId = null, string userId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> GetAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> UpdateAsync(string id, int? tenantId = null, string userId = null, bool? metadata_isVector = null, int? metadata_width = null, int? metadata_height = null, string metadata_format = null, string metadata_dpiX = null, string metadata_dpiY = null, CollectionAdapter<ImagePageMetadata> metadata_pages = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> DeleteAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<ImageDto> AddPreviewAsync(string id, int? tenantId = null, string userId = null, string name = null, string @namespace = null, int? width = null, int? height = null, string format = null, FileParameter file = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, string userId = null, BatchCopyInput body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, string userId = null, BatchDeleteInput body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task BatchUpdateOwnerAsync(string oldUserId = null, int? tenantId = null, string userId = null, BatchUpdateOwnerInput body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, string userId = null, BatchUpdateParentFolderInput body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, string userId = null, CreateCollectionDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<CollectionContentOfImageDto> GetCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, string userId = null, UpdateCollectionDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<FolderContentOfImageDto> GetFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, string userId = null, CreateFolderDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, string userId = null, UpdateFolderDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, string userId = null, CancellationToken cancellationToken = default(CancellationToken));
    }

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
	public interface ITenantsApiClient : IApiClientBase
	{
		System.Threading.Tasks.Task<PagedOfTenantDto> GetAllAsync(int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<TenantDto> CreateAsync(CreateTenantDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<TenantDto> GetAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<TenantDto> UpdateAsync(int id, UpdateTenantDto body = null, CancellationToken cancellationToken = default(CancellationToken));

		System.Threading.Tasks.Task<TenantDto> DeleteAsync(int id, CancellationToken cancellationToken = default(CancellationToken));
    }

	public enum NotificationType
	{

		None = 0,

		Created = 1,

		Updated = 2,

		Deleted = 3,

	}
}
