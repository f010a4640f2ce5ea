using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrivex.AssetStorage
{
    /// <summary>
    /// Calls shared by the clients of one asset kind (fonts, images, designs; public or private).
    /// Every asset lives under the route of its kind; userId is sent only by the private clients.
    /// </summary>
    public abstract class AssetsApiClientBase<TDto, TFolderContent, TCollectionContent> : ApiClientBase
    {
        private readonly string _route;

        protected AssetsApiClientBase(IApiClientConfiguration configuration, HttpClient httpClient, string route)
            : base(configuration, httpClient)
        {
            _route = route;
        }

        protected string Route(params string[] parts)
        {
            var result = _route;
            foreach (var part in parts)
            {
                result += "/" + Uri.EscapeDataString(part ?? "");
            }
            return result;
        }

        protected Task<TDto> GetCoreAsync(string id, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<TDto>(HttpMethod.Get, Route(id), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TDto> CopyCoreAsync(string id, string path, string name, ConflictResolvingStrategy? strategy, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<TDto>(HttpMethod.Post, Route(id, "copy"), null, cancellationToken,
                P("path", path), P("name", name), P("strategy", strategy), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TDto> DeleteCoreAsync(string id, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<TDto>(HttpMethod.Delete, Route(id), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<FileResponse> GetFileCoreAsync(string id, bool? attachment, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return GetFileResponseAsync(Route(id, "file"), cancellationToken, P("attachment", attachment), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TDto> AddPreviewCoreAsync(string id, int? tenantId, string userId, string name, string @namespace, int? width, int? height, string format, FileParameter file, CancellationToken cancellationToken)
        {
            var form = Form(P("name", name), P("namespace", @namespace), P("width", width), P("height", height), P("format", format), P("file", file));
            return SendAsync<TDto>(HttpMethod.Post, Route(id, "previews"), form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task BatchCoreAsync(string operation, object body, int? tenantId, string userId, CancellationToken cancellationToken, string oldUserId = null)
        {
            return SendAsync(HttpMethod.Post, Route("batch", operation), Json(body), cancellationToken,
                P("oldUserId", oldUserId), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<ICollection<CollectionDto>> GetAllCollectionsCoreAsync(int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<ICollection<CollectionDto>>(HttpMethod.Get, Route("collections"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<CollectionDto> CreateCollectionCoreAsync(CreateCollectionDto body, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<CollectionDto>(HttpMethod.Post, Route("collections"), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TCollectionContent> GetCollectionCoreAsync(string id, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<TCollectionContent>(HttpMethod.Get, Route("collections", id), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<CollectionDto> UpdateCollectionCoreAsync(string id, UpdateCollectionDto body, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<CollectionDto>(HttpMethod.Put, Route("collections", id), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<CollectionDto> DeleteCollectionCoreAsync(string id, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<CollectionDto>(HttpMethod.Delete, Route("collections", id), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TFolderContent> GetFolderCoreAsync(string fullPath, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<TFolderContent>(HttpMethod.Get, Route("folder"), null, cancellationToken, P("fullPath", fullPath), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<FolderDto> CreateFolderCoreAsync(CreateFolderDto body, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<FolderDto>(HttpMethod.Post, Route("folders"), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<FolderDto> DeleteFolderCoreAsync(string fullPath, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<FolderDto>(HttpMethod.Delete, Route("folder"), null, cancellationToken, P("fullPath", fullPath), P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<FolderDto> UpdateFolderCoreAsync(string id, UpdateFolderDto body, int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<FolderDto>(HttpMethod.Put, Route("folders", id), Json(body), cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<ICollection<FolderDto>> GetAllFoldersCoreAsync(int? tenantId, string userId, CancellationToken cancellationToken)
        {
            return SendAsync<ICollection<FolderDto>>(HttpMethod.Get, Route("folders"), null, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TPaged> GetAllCoreAsync<TPaged>(string path, bool? includeSubfolders, int? skip, int? take, string sorting, string search, string customFields,
            int? tenantId, string userId, CancellationToken cancellationToken, params KeyValuePair<string, object>[] filters)
        {
            var query = new List<KeyValuePair<string, object>>(filters)
            {
                P("path", path), P("includeSubfolders", includeSubfolders), P("skip", skip), P("take", take), P("sorting", sorting),
                P("search", search), P("customFields", customFields), P("tenantId", tenantId), P("userId", userId)
            };
            return SendAsync<TPaged>(HttpMethod.Get, Route(), null, cancellationToken, query.ToArray());
        }

        protected Task<TDto> CreateCoreAsync(int? tenantId, string userId, HttpContent form, CancellationToken cancellationToken)
        {
            return SendAsync<TDto>(HttpMethod.Post, Route(), form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }

        protected Task<TDto> UpdateCoreAsync(string id, int? tenantId, string userId, HttpContent form, CancellationToken cancellationToken)
        {
            return SendAsync<TDto>(HttpMethod.Put, Route(id), form, cancellationToken, P("tenantId", tenantId), P("userId", userId));
        }
    }
}
