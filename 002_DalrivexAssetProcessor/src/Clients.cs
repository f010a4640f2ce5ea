using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrivex.AssetProcessor
{
    /// <summary>
    /// Client of the processing of the designs a user of a tenant owns: checks, previews, data
    /// schemas, and updates that reprocess the stored design.
    /// </summary>
    public class PrivateDesignProcessorApiClient : ApiClientBase, IPrivateDesignProcessorApiClient
    {
        private const string Route = "api/processor/v1/private-designs";

        public PrivateDesignProcessorApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        private static string At(string id, string action = null)
        {
            return Route + "/" + Uri.EscapeDataString(id ?? "") + (action == null ? "" : "/" + action);
        }

        public Task<DesignProblemInfo> CheckAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<DesignProblemInfo>(HttpMethod.Get, At(id, "check"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<ICollection<ImageDepositPhoto>> GetDepositPhotosAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<ICollection<ImageDepositPhoto>>(HttpMethod.Get, At(id, "deposit-photos"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task ExportDesignAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Post, At(id, "export"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, int? surfaceIndex = null, bool? stub = null, DesignPreviewFormat? format = null, bool? force = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return GetFileResponseAsync(At(id, "preview"), cancellationToken, P("namespace", @namespace), P("name", name), P("width", width), P("height", height),
                P("surfaceIndex", surfaceIndex), P("stub", stub), P("format", format), P("force", force), P("tenantId", tenantId), P("userId", userId));
        }

        public Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, int? surfaceIndex = null, bool? stub = null, DesignPreviewFormat? format = null, bool? force = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<string>(HttpMethod.Get, At(id, "preview-url"), null, cancellationToken, P("namespace", @namespace), P("name", name), P("width", width), P("height", height),
                P("surfaceIndex", surfaceIndex), P("stub", stub), P("format", format), P("force", force), P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> EmbedDataSchemaAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<DesignDto>(HttpMethod.Post, At(id, "data-schema/embed"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task ExtractDataSchemaAsync(string id, int? tenantId = null, string userId = null, DesignExtractDataSchemaModel body = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Post, At(id, "data-schema/extract"), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> LinkDataSchemaAsync(string id, int? tenantId = null, string userId = null, DesignLinkDataSchemaModel body = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<DesignDto>(HttpMethod.Post, At(id, "data-schema/link"), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> RemoveDataSchemaAsync(string id, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<DesignDto>(HttpMethod.Delete, At(id, "data-schema"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> UpdateAsync(string id, int? tenantId = null, string userId = null, string designParams_name = null, string designParams_path = null, DictionaryAdapter<string, object> designParams_customFields = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            var form = Form(P("designParams.name", designParams_name), P("designParams.path", designParams_path), P("designParams.customFields", designParams_customFields), P("file", file));
            return SendAsync<DesignDto>(HttpMethod.Put, At(id), form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> CreateBlankDesignAsync(int? tenantId = null, string userId = null, CreateBlankDesignModel body = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<DesignDto>(HttpMethod.Post, Route + "/blank", Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        public Task<DesignDto> ImportDesignAsync(int? tenantId = null, string userId = null, string designParams_name = null, string designParams_path = null, DictionaryAdapter<string, object> designParams_customFields = null, bool? previewSettings_makePreview = null, string previewSettings_namespace = null, string previewSettings_name = null, int? previewSettings_width = null, int? previewSettings_height = null, bool? previewSettings_stub = null, DesignPreviewFormat? previewSettings_format = null, FileParameter sourceFile = null, CancellationToken cancellationToken = default)
        {
            var form = Form(P("designParams.name", designParams_name), P("designParams.path", designParams_path), P("designParams.customFields", designParams_customFields),
                P("previewSettings.makePreview", previewSettings_makePreview), P("previewSettings.namespace", previewSettings_namespace), P("previewSettings.name", previewSettings_name),
                P("previewSettings.width", previewSettings_width), P("previewSettings.height", previewSettings_height), P("previewSettings.stub", previewSettings_stub),
                P("previewSettings.format", previewSettings_format), P("sourceFile", sourceFile));
            return SendAsync<DesignDto>(HttpMethod.Post, Route + "/import", form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }
    }

    /// <summary>
    /// Client of the processing of images: previews, and updates and imports that read the image
    /// metadata. The public client sends no user id; the private one sends the owner's.
    /// </summary>
    public abstract class ImageProcessorApiClientBase : ApiClientBase
    {
        private readonly string _route;

        protected ImageProcessorApiClientBase(IApiClientConfiguration configuration, HttpClient httpClient, string route)
            : base(configuration, httpClient)
        {
            _route = route;
        }

        protected string At(string id, string action = null)
        {
            return _route + "/" + Uri.EscapeDataString(id ?? "") + (action == null ? "" : "/" + action);
        }

        protected Task<FileResponse> PreparePreviewCoreAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality, ImagePreviewFitMode? fitMode, ImagePreviewInterpolationMode? interpolationMode, string background, bool? force, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return GetFileResponseAsync(At(id, "preview"), cancellationToken, P("namespace", @namespace), P("name", name), P("width", width), P("height", height), P("jpegQuality", jpegQuality),
                P("fitMode", fitMode), P("interpolationMode", interpolationMode), P("background", background), P("force", force), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<string> PreparePreviewUrlCoreAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality, ImagePreviewFitMode? fitMode, ImagePreviewInterpolationMode? interpolationMode, string background, bool? force, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<string>(HttpMethod.Get, At(id, "preview-url"), null, cancellationToken, P("namespace", @namespace), P("name", name), P("width", width), P("height", height), P("jpegQuality", jpegQuality),
                P("fitMode", fitMode), P("interpolationMode", interpolationMode), P("background", background), P("force", force), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<ImageDto> UpdateCoreAsync(string id, int? tenantId, string userId, string name, string path, DictionaryAdapter<string, object> customFields, FileParameter file, CancellationToken cancellationToken)
        {
            var form = Form(P("name", name), P("path", path), P("customFields", customFields), P("file", file));
            return SendAsync<ImageDto>(HttpMethod.Put, At(id), form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<ImageDto> ImportImageCoreAsync(int? tenantId, string userId, string name, string path, DictionaryAdapter<string, object> customFields, bool? previewSettings_makePreview, string previewSettings_namespace, string previewSettings_name, int? previewSettings_width, int? previewSettings_height, int? previewSettings_jpegQuality, ImagePreviewFitMode? previewSettings_fitMode, ImagePreviewInterpolationMode? previewSettings_interpolationMode, string previewSettings_background, FileParameter sourceFile, CancellationToken cancellationToken)
        {
            var form = Form(P("name", name), P("path", path), P("customFields", customFields), P("previewSettings.makePreview", previewSettings_makePreview),
                P("previewSettings.namespace", previewSettings_namespace), P("previewSettings.name", previewSettings_name), P("previewSettings.width", previewSettings_width),
                P("previewSettings.height", previewSettings_height), P("previewSettings.jpegQuality", previewSettings_jpegQuality), P("previewSettings.fitMode", previewSettings_fitMode),
                P("previewSettings.interpolationMode", previewSettings_interpolationMode), P("previewSettings.background", previewSettings_background), P("sourceFile", sourceFile));
            return SendAsync<ImageDto>(HttpMethod.Post, _route + "/import", form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }
    }

    public class ImageProcessorApiClient : ImageProcessorApiClientBase, IImageProcessorApiClient
    {
        public ImageProcessorApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/processor/v1/images")
        {
        }

        public Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality = null, ImagePreviewFitMode? fitMode = null, ImagePreviewInterpolationMode? interpolationMode = null, string background = null, bool? force = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return PreparePreviewCoreAsync(id, @namespace, name, width, height, jpegQuality, fitMode, interpolationMode, background, force, tenantId, null, cancellationToken);
        }

        public Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality = null, ImagePreviewFitMode? fitMode = null, ImagePreviewInterpolationMode? interpolationMode = null, string background = null, bool? force = null, int? tenantId = null, CancellationToken cancellationToken = default)
        {
            return PreparePreviewUrlCoreAsync(id, @namespace, name, width, height, jpegQuality, fitMode, interpolationMode, background, force, tenantId, null, cancellationToken);
        }

        public Task<ImageDto> UpdateAsync(string id, int? tenantId = null, string name = null, string path = null, DictionaryAdapter<string, object> customFields = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, null, name, path, customFields, file, cancellationToken);
        }

        public Task<ImageDto> ImportImageAsync(int? tenantId = null, string name = null, string path = null, DictionaryAdapter<string, object> customFields = null, bool? previewSettings_makePreview = null, string previewSettings_namespace = null, string previewSettings_name = null, int? previewSettings_width = null, int? previewSettings_height = null, int? previewSettings_jpegQuality = null, ImagePreviewFitMode? previewSettings_fitMode = null, ImagePreviewInterpolationMode? previewSettings_interpolationMode = null, string previewSettings_background = null, FileParameter sourceFile = null, CancellationToken cancellationToken = default)
        {
            return ImportImageCoreAsync(tenantId, null, name, path, customFields, previewSettings_makePreview, previewSettings_namespace, previewSettings_name, previewSettings_width, previewSettings_height,
                previewSettings_jpegQuality, previewSettings_fitMode, previewSettings_interpolationMode, previewSettings_background, sourceFile, cancellationToken);
        }
    }

    public class PrivateImageProcessorApiClient : ImageProcessorApiClientBase, IPrivateImageProcessorApiClient
    {
        public PrivateImageProcessorApiClient(IApiClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient, "api/processor/v1/private-images")
        {
        }

        public Task<FileResponse> PreparePreviewAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality = null, ImagePreviewFitMode? fitMode = null, ImagePreviewInterpolationMode? interpolationMode = null, string background = null, bool? force = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return PreparePreviewCoreAsync(id, @namespace, name, width, height, jpegQuality, fitMode, interpolationMode, background, force, tenantId, userId, cancellationToken);
        }

        public Task<string> PreparePreviewUrlAsync(string id, string @namespace, string name, int width, int height, int? jpegQuality = null, ImagePreviewFitMode? fitMode = null, ImagePreviewInterpolationMode? interpolationMode = null, string background = null, bool? force = null, int? tenantId = null, string userId = null, CancellationToken cancellationToken = default)
        {
            return PreparePreviewUrlCoreAsync(id, @namespace, name, width, height, jpegQuality, fitMode, interpolationMode, background, force, tenantId, userId, cancellationToken);
        }

        public Task<ImageDto> UpdateAsync(string id, int? tenantId = null, string userId = null, string name = null, string path = null, DictionaryAdapter<string, object> customFields = null, FileParameter file = null, CancellationToken cancellationToken = default)
        {
            return UpdateCoreAsync(id, tenantId, userId, name, path, customFields, file, cancellationToken);
        }

        public Task<ImageDto> ImportImageAsync(int? tenantId = null, string userId = null, string name = null, string path = null, DictionaryAdapter<string, object> customFields = null, bool? previewSettings_makePreview = null, string previewSettings_namespace = null, string previewSettings_name = null, int? previewSettings_width = null, int? previewSettings_height = null, int? previewSettings_jpegQuality = null, ImagePreviewFitMode? previewSettings_fitMode = null, ImagePreviewInterpolationMode? previewSettings_interpolationMode = null, string previewSettings_background = null, FileParameter sourceFile = null, CancellationToken cancellationToken = default)
        {
            return ImportImageCoreAsync(tenantId, userId, name, path, customFields, previewSettings_makePreview, previewSettings_namespace, previewSettings_name, previewSettings_width, previewSettings_height,
                previewSettings_jpegQuality, previewSettings_fitMode, previewSettings_interpolationMode, previewSettings_background, sourceFile, cancellationToken);
        }
    }
}
