namespace Dalrivex.AssetProcessor
{
    using System = global::System;

    /// <summary>Image metadata.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public partial class ImageDto
    {
        /// <summary>Image metadata.</summary>
        [Newtonsoft.Json.JsonProperty("metadata", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ImageMetadata Metadata { get; set; }

        /// <summary>True if the asset is private.</summary>
        [Newtonsoft.Json.JsonProperty("private", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Private { get; set; }

        /// <summary>The asset MIME type.</summary>
        [Newtonsoft.Json.JsonProperty("mimeType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MimeType { get; set; }

        /// <summary>Information about asset previews.</summary>
        [Newtonsoft.Json.JsonProperty("previews", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, PreviewMetadata> Previews { get; set; }

        /// <summary>Asset file size, in bytes.</summary>
        [Newtonsoft.Json.JsonProperty("size", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Size { get; set; }

        /// <summary>Parent folder ID.</summary>
        [Newtonsoft.Json.JsonProperty("folderId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FolderId { get; set; }

        /// <summary>The tenant ID of Dalrivex.AssetProcessor.</summary>
        [Newtonsoft.Json.JsonProperty("tenantId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TenantId { get; set; }

        /// <summary>The asset ID in Dalrivex.AssetProcessor.</summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>ID of asset owner.</summary>
        [Newtonsoft.Json.JsonProperty("ownerId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OwnerId { get; set; }

        /// <summary>The asset name.</summary>
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>User-defined data.</summary>
        [Newtonsoft.Json.JsonProperty("customFields", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, object> CustomFields { get; set; }

        /// <summary>The last modified date.</summary>
        [Newtonsoft.Json.JsonProperty("lastModified", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset LastModified { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        
        public static ImageDto FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ImageDto>(data);
        }
    }

    public static class DictionaryAdapter
    {
        public static DictionaryAdapter<TKey, TValue> Create<TKey, TValue>(
            System.Collections.Generic.IDictionary<TKey, TValue> subject) =>
            new DictionaryAdapter<TKey, TValue>(subject);
    }

    public class DictionaryAdapter<TKey, TValue>
    {
        private System.Collections.Generic.IDictionary<TKey, TValue> _dictionary;

        public DictionaryAdapter(System.Collections.Generic.IDictionary<TKey,TValue> dictionary) =>
            _dictionary = dictionary;

        public override string ToString() => Newtonsoft.Json.JsonConvert.SerializeObject(_dictionary);
    }

    public static class CollectionAdapter
    {
        public static CollectionAdapter<Subject> Create<Subject>(
            System.Collections.Generic.IEnumerable<Subject> subject) =>
            new CollectionAdapter<Subject>(subject);
    }

    public class CollectionAdapter<TCollectionItemType>
        : System.Collections.Generic.IEnumerable<TCollectionItemType>
    {
        private System.Collections.Generic.IEnumerable<TCollectionItemType> _collection;

        public CollectionAdapter(System.Collections.Generic.IEnumerable<TCollectionItemType> collection) =>
            _collection = collection;

        public System.Collections.Generic.IEnumerator<TCollectionItemType> GetEnumerator() =>
            _collection.GetEnumerator();

        public override string ToString() => Newtonsoft.Json.JsonConvert.SerializeObject(_collection);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _collection.GetEnumerator();
    }

    public class ApiClientConfiguration : IApiClientConfiguration
    {
        public const string ApiKeyHeaderName = "X-API-Key";
        
        public string ApiUrl 
        {
            get;
            set;
        }
        
        public string ApiKey
        {
            get;
            set;
        }

        public string AuthorizationToken 
        {
            get;
            set;
        }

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

    /// <summary>Color space type.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ColorSpace
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Unknown")]
        Unknown = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Rgb")]
        Rgb = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Grayscale")]
        Grayscale = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Cmyk")]
        Cmyk = 3,
        [System.Runtime.Serialization.EnumMember(Value = @"Lab")]
        Lab = 4,
        [System.Runtime.Serialization.EnumMember(Value = @"Spot")]
        Spot = 5,
    }

    /// <summary>Describes alignment of text inside the bounding box.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum FontPreviewHorizontalAlignment
    {
        [System.Runtime.Serialization.EnumMember(Value = @"None")]
        None = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Left")]
        Left = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Center")]
        Center = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Right")]
        Right = 3,
        [System.Runtime.Serialization.EnumMember(Value = @"JustifyAll")]
        JustifyAll = 4,
        [System.Runtime.Serialization.EnumMember(Value = @"JustifyLeft")]
        JustifyLeft = 5,
        [System.Runtime.Serialization.EnumMember(Value = @"JustifyCenter")]
        JustifyCenter = 6,
        [System.Runtime.Serialization.EnumMember(Value = @"JustifyRight")]
        JustifyRight = 7,
    }

    /// <summary>Describes alignment of text inside the bounding box.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.3.1.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum FontPreviewVerticalAlignment
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Top")]
        Top = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Center")]
        Center = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Baseline")]
        Baseline = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Bottom")]
        Bottom = 3,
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

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IColorProfileProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<ColorProfileDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<ColorProfileDto> ImportColorProfileAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IDataSchemaProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<DataSchemaLinksInfo> GetLinksAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSchemaDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSchemaDto> ImportDataSchemaAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IDataSetProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<DataSetProblemInfo> CheckAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<FileResponse> ExportDataSetAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSetDto> EmbedDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task ExtractDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), DataSetExtractDataSchemaModel body = default(DataSetExtractDataSchemaModel), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSetDto> LinkDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), DataSetLinkDataSchemaModel body = default(DataSetLinkDataSchemaModel), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSetDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DataSetDto> ImportDataSetAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IDesignProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<DesignProblemInfo> CheckAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ImageDepositPhoto>> GetDepositPhotosAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<FileResponse> ExportDesignAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, System.Nullable<int> surfaceIndex = default(System.Nullable<int>), System.Nullable<bool> stub = default(System.Nullable<bool>), System.Nullable<DesignPreviewFormat> format = default(System.Nullable<DesignPreviewFormat>), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, System.Nullable<int> surfaceIndex = default(System.Nullable<int>), System.Nullable<bool> stub = default(System.Nullable<bool>), System.Nullable<DesignPreviewFormat> format = default(System.Nullable<DesignPreviewFormat>), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> EmbedDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task ExtractDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), DesignExtractDataSchemaModel body = default(DesignExtractDataSchemaModel), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> LinkDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), DesignLinkDataSchemaModel body = default(DesignLinkDataSchemaModel), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> RemoveDataSchemaAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string designParams_name = default(string), string designParams_path = default(string), DictionaryAdapter<string, object> designParams_customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> CreateBlankDesignAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), CreateBlankDesignModel body = default(CreateBlankDesignModel), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DesignDto> ImportDesignAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string designParams_name = default(string), string designParams_path = default(string), DictionaryAdapter<string, object> designParams_customFields = default(DictionaryAdapter<string, object>), System.Nullable<bool> previewSettings_makePreview = default(System.Nullable<bool>), string previewSettings_namespace = default(string), string previewSettings_name = default(string), System.Nullable<int> previewSettings_width = default(System.Nullable<int>), System.Nullable<int> previewSettings_height = default(System.Nullable<int>), System.Nullable<bool> previewSettings_stub = default(System.Nullable<bool>), System.Nullable<DesignPreviewFormat> previewSettings_format = default(System.Nullable<DesignPreviewFormat>), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IFontProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, string text = default(string), System.Nullable<FontPreviewFormat> format = default(System.Nullable<FontPreviewFormat>), System.Nullable<int> maxWidth = default(System.Nullable<int>), System.Nullable<float> fontSize = default(System.Nullable<float>), System.Nullable<FontPreviewHorizontalAlignment> horizontalAlignment = default(System.Nullable<FontPreviewHorizontalAlignment>), System.Nullable<FontPreviewVerticalAlignment> verticalAlignment = default(System.Nullable<FontPreviewVerticalAlignment>), string background = default(string), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, string text = default(string), System.Nullable<FontPreviewFormat> format = default(System.Nullable<FontPreviewFormat>), System.Nullable<int> maxWidth = default(System.Nullable<int>), System.Nullable<float> fontSize = default(System.Nullable<float>), System.Nullable<FontPreviewHorizontalAlignment> horizontalAlignment = default(System.Nullable<FontPreviewHorizontalAlignment>), System.Nullable<FontPreviewVerticalAlignment> verticalAlignment = default(System.Nullable<FontPreviewVerticalAlignment>), string background = default(string), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<FontDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<FontDto> ImportFontAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), System.Nullable<bool> previewSettings_makePreview = default(System.Nullable<bool>), string previewSettings_namespace = default(string), string previewSettings_name = default(string), System.Nullable<int> previewSettings_width = default(System.Nullable<int>), System.Nullable<int> previewSettings_height = default(System.Nullable<int>), string previewSettings_text = default(string), System.Nullable<FontPreviewFormat> previewSettings_format = default(System.Nullable<FontPreviewFormat>), System.Nullable<int> previewSettings_maxWidth = default(System.Nullable<int>), System.Nullable<float> previewSettings_fontSize = default(System.Nullable<float>), System.Nullable<FontPreviewHorizontalAlignment> previewSettings_horizontalAlignment = default(System.Nullable<FontPreviewHorizontalAlignment>), System.Nullable<FontPreviewVerticalAlignment> previewSettings_verticalAlignment = default(System.Nullable<FontPreviewVerticalAlignment>), string previewSettings_background = default(string), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.9.4.0 (NJsonSchema v10.3.1.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IImageProcessorApiClient : IApiClientBase
    {
        System.Threading.Tasks.Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, System.Nullable<int> jpegQuality = default(System.Nullable<int>), System.Nullable<ImagePreviewFitMode> fitMode = default(System.Nullable<ImagePreviewFitMode>), System.Nullable<ImagePreviewInterpolationMode> interpolationMode = default(System.Nullable<ImagePreviewInterpolationMode>), string background = default(string), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, System.Nullable<int> jpegQuality = default(System.Nullable<int>), System.Nullable<ImagePreviewFitMode> fitMode = default(System.Nullable<ImagePreviewFitMode>), System.Nullable<ImagePreviewInterpolationMode> interpolationMode = default(System.Nullable<ImagePreviewInterpolationMode>), string background = default(string), System.Nullable<bool> force = default(System.Nullable<bool>), System.Nullable<int> tenantId = default(System.Nullable<int>), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<ImageDto> UpdateAsync(string id, System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), FileParameter file = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<ImageDto> ImportImageAsync(System.Nullable<int> tenantId = default(System.Nullable<int>), string name = default(string), string path = default(string), DictionaryAdapter<string, object> customFields = default(DictionaryAdapter<string, object>), System.Nullable<bool> previewSettings_makePreview = default(System.Nullable<bool>), string previewSettings_namespace = default(string), string previewSettings_name = default(string), System.Nullable<int> previewSettings_width = default(System.Nullable<int>), System.Nullable<int> previewSettings_height = default(System.Nullable<int>), System.Nullable<int> previewSettings_jpegQuality = default(System.Nullable<int>), System.Nullable<ImagePreviewFitMode> previewSettings_fitMode = default(System.Nullable<ImagePreviewFitMode>), System.Nullable<ImagePreviewInterpolationMode> previewSettings_interpolationMode = default(System.Nullable<ImagePreviewInterpolationMode>), string previewSettings_background = default(string), FileParameter sourceFile = default(FileParameter), System.Threading.CancellationToken cancellationToken = default);
    }
}
