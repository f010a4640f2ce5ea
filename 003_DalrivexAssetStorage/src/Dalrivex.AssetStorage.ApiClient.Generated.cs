namespace Dalrivex.AssetStorage
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public class BatchUpdateOwnerInput 
    {
        [Newtonsoft.Json.JsonProperty("updateAll", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? UpdateAll { get; set; }
    
        [Newtonsoft.Json.JsonProperty("entityIds", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> EntityIds { get; set; }
    
        [Newtonsoft.Json.JsonProperty("folderIds", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> FolderIds { get; set; }
    
        [Newtonsoft.Json.JsonProperty("conflictStrategy", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ConflictResolvingStrategy ConflictStrategy { get; set; }
    
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static BatchUpdateOwnerInput FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BatchUpdateOwnerInput>(data);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public class TenantDto 
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }
    
        [Newtonsoft.Json.JsonProperty("customFields", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, object> CustomFields { get; set; }
    
        [Newtonsoft.Json.JsonProperty("lastModified", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset LastModified { get; set; }
    
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static TenantDto FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<TenantDto>(data);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public class PagedOfTenantDto 
    {
        [Newtonsoft.Json.JsonProperty("total", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Total { get; set; }
    
        [Newtonsoft.Json.JsonProperty("items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<TenantDto> Items { get; set; }
    
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static PagedOfTenantDto FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PagedOfTenantDto>(data);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public class CreateTenantDto 
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always)]
        public int Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.RegularExpression("[^\\/:*?\"<>|]*")]
        public string Name { get; set; }
    
        [Newtonsoft.Json.JsonProperty("customFields", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, object> CustomFields { get; set; }
    
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static CreateTenantDto FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateTenantDto>(data);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public class UpdateTenantDto 
    {
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.RegularExpression("[^\\/:*?\"<>|]*")]
        public string Name { get; set; }
    
        [Newtonsoft.Json.JsonProperty("customFields", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, object> CustomFields { get; set; }
    
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static UpdateTenantDto FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<UpdateTenantDto>(data);
        }
    }
    
    
    public static class DictionaryAdapter
    {
        public static DictionaryAdapter<TKey, TValue> Create<TKey, TValue>(System.Collections.Generic.IDictionary<TKey, TValue> subject)
            => new DictionaryAdapter<TKey, TValue>(subject);
    }
    
    public class DictionaryAdapter<TKey, TValue>
    {
        private System.Collections.Generic.IDictionary<TKey, TValue> _dictionary;
    
        public DictionaryAdapter(System.Collections.Generic.IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary;
        }
    
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(_dictionary);
        }
    }
    
    public class CollectionAdapter <TCollectionItemType> : System.Collections.Generic.IEnumerable<TCollectionItemType>
    {
        private System.Collections.Generic.IEnumerable<TCollectionItemType> _collection;
    
        public CollectionAdapter(System.Collections.Generic.IEnumerable<TCollectionItemType> collection)
        {
            _collection = collection;
        }
    
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _collection.GetEnumerator();
        }
    
        public System.Collections.Generic.IEnumerator<TCollectionItemType> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }
    
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(_collection);
        }
    }
    
    public static class CollectionAdapter
    {
        public static CollectionAdapter<Subject> Create<Subject>(System.Collections.Generic.IEnumerable<Subject> subject) 
            => new CollectionAdapter<Subject>(subject);
    }
    
    public class ApiClientConfiguration : IApiClientConfiguration
    {
        public const string ApiKeyHeaderName = "X-API-Key";
    
        public string ApiUrl { get; set; }
    
        public string ApiKey { get; set; }
    
        public string AuthorizationToken { get; set; }
    
        public virtual string GetApiUrl()
        {
            return ApiUrl;
        }
    
        public virtual string GetApiKey()
        {
            return ApiKey;
        }
    
        public virtual System.Threading.Tasks.Task<string> GetAuthorizationTokenAsync()
        {
            return System.Threading.Tasks.Task.FromResult(AuthorizationToken);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ColorSpace
    {
        [System.Runtime.Serialization.EnumMember(Value = "Unknown")]
        Unknown = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = "Rgb")]
        Rgb = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = "Grayscale")]
        Grayscale = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = "Cmyk")]
        Cmyk = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = "Lab")]
        Lab = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = "Spot")]
        Spot = 5,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ConflictResolvingStrategy
    {
        [System.Runtime.Serialization.EnumMember(Value = "Abort")]
        Abort = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = "Overwrite")]
        Overwrite = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = "Rename")]
        Rename = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = "Skip")]
        Skip = 3,
    
    }
    
    public interface IApiClientBase
    {
        string AuthorizationToken { get; set; }
    
        string ApiKey { get; set; }
    
    }

    public interface IApiClientConfiguration
    {
        string GetApiUrl();

        string GetApiKey();

        System.Threading.Tasks.Task<string> GetAuthorizationTokenAsync();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IArtifactsApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<PagedOfArtifactDto> GetAllAsync(string group = null, string alias = null, ArtifactType? type = null, int? skip = null, int? take = null, string sorting = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ArtifactDto> CreateAsync(int? tenantId = null, FileParameter file = null, string description = null, string group = null, string alias = null, ArtifactType? type = null, string format = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ArtifactDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ArtifactDto> UpdateAsync(string id, int? tenantId = null, FileParameter file = null, string description = null, string alias = null, ArtifactType? type = null, string format = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ArtifactDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task DeleteGroupAsync(string group, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }
    
    public interface IAssetStorageNotification<TDto>
    {
        int TenantId { get; set; }
        
        System.Collections.Generic.IEnumerable<TDto> Dtos { get; set; }
        
        NotificationType NotificationType { get; set; }        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IColorProfilesApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<ColorProfileDto> CreateAsync(int? tenantId = null, string metadata_description = null, string metadata_model = null, string metadata_copyright = null, string metadata_manufacturer = null, ColorSpace? metadata_colorSpace = null, ColorProfileClass? metadata_deviceClass = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<PagedOfColorProfileDto> GetAllAsync(CollectionAdapter<string> descriptions = null, string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ColorProfileDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ColorProfileDto> UpdateAsync(string id, int? tenantId = null, string metadata_description = null, string metadata_model = null, string metadata_copyright = null, string metadata_manufacturer = null, ColorSpace? metadata_colorSpace = null, ColorProfileClass? metadata_deviceClass = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ColorProfileDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<ColorProfileDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionContentOfColorProfileDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderContentOfColorProfileDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }
    
    public interface IDataSchemaValidationRequest : IAssetStorageRequest
    {
        int TenantId { get; set; }
        
        DataSchemaDto Dto { get; set; }        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IDataSchemasApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<DataSchemaDto> CreateAsync(int? tenantId = null, string metadata_fields = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<PagedOfDataSchemaDto> GetAllAsync(string path = null, bool? includeSubfolders = null, int? skip = null, int? take = null, string sorting = null, string search = null, string customFields = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<DataSchemaDto> CopyAsync(string id, string path = null, string name = null, ConflictResolvingStrategy? strategy = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<DataSchemaDto> UpdateAsync(string id, int? tenantId = null, string metadata_fields = null, FileParameter file = null, string path = null, string name = null, DictionaryAdapter<string, object> customFields = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<DataSchemaDto> GetAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<DataSchemaDto> DeleteAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FileResponse> GetFileAsync(string id, bool? attachment = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchCopyAsync(int? tenantId = null, BatchCopyInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchDeleteAsync(int? tenantId = null, BatchDeleteInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task BatchUpdateParentFolderAsync(int? tenantId = null, BatchUpdateParentFolderInput body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CollectionDto>> GetAllCollectionsAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> CreateCollectionAsync(int? tenantId = null, CreateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionContentOfDataSchemaDto> GetCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> UpdateCollectionAsync(string id, int? tenantId = null, UpdateCollectionDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<CollectionDto> DeleteCollectionAsync(string id, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderContentOfDataSchemaDto> GetFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> CreateFolderAsync(int? tenantId = null, CreateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> DeleteFolderAsync(string fullPath = null, int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<FolderDto> UpdateFolderAsync(string id, int? tenantId = null, UpdateFolderDto body = null, System.Threading.CancellationToken cancellationToken = default);
        
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<FolderDto>> GetAllFoldersAsync(int? tenantId = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
