/*
 * Specializes the state storage for designs shared across a tenant. Metadata lookups, downloads
 * and listings go to the asset storage service's public-design calls instead of one user's private
 * designs. The base class's hash-keyed file cache and its download path are reused unchanged. The
 * constructor passes a null user id to the base and subscribes to public-design notifications,
 * which evict cached copies of changed states for the same tenant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    public class PublicStateStorage : StateStorage
    {
        public PublicStateStorage(IAssetStorageService assetStorageService, IMemoryCachingService memoryCachingService, IFileCache fileCache, INotificationService notificationService, string tenantId)
            : base(assetStorageService, memoryCachingService, fileCache, notificationService, tenantId, null)
        {
            // This runs after the base constructor has attached its private-design handler.
            // Because the base received a null user id, that inherited handler only acts on events
            // whose user id is also null.
            notificationService.PublicDesignChanged += NotificationService_PublicDesignChanged;
        }

        private void NotificationService_PublicDesignChanged(object sender, PublicDesignChangedEventArgs e)
        {
            var logMsg = $"StateStorage.{nameof(NotificationService_PublicDesignChanged)}";
            try
            {
                // Events for other tenants are ignored, so one tenant's changes never evict
                // another tenant's cache entries.
                if (e.TenantId != _tenantId)
                {
                    return;
                }
                if (e.FileNames == null)
                {
                    return;
                }

                _logger.TraceExt($"{logMsg} '{e.NotificationType}' " +
                    $"notification received for public states of tenant {e.TenantId}. State file names: {string.Join(", ", e.FileNames)} " +
                    $"removing from cache...", null, nameof(NotificationService_PublicDesignChanged));

                // Each id is mapped to its cache prefix, so every cached version of that state is
                // evicted, whatever hash it was stored under.
                foreach (var stateName in e.ItemIds)
                {
                    RemoveStateFromFileCache(stateName);
                }

                _logger.TraceExt($"{logMsg}. Removed from cache", methodName: nameof(NotificationService_PublicDesignChanged));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failing eviction does not propagate
                // back to whoever raised the event.
                _logger.ErrorExt(ex, $"{logMsg}. Exception while processing notification", methodName: nameof(NotificationService_PublicDesignChanged));
            }
        }

        protected override Task<DesignDto> SaveStateInAssetStorageAsync(string folderPath, string stateName, System.IO.Stream stateStream, Dictionary<string, object> customFields, string id)
        {
            throw new NotImplementedException("Not implemented for public state storage");
        }

        protected override DesignDto GetDesignFromAssetStorage(string stateId)
        {
            var logMsg = $"GetDesignsFromAssetStorage: state {stateId}";
            _logger.TraceExt(logMsg, methodName: nameof(GetDesignFromAssetStorage));
            // Ids beginning with a slash or backslash are treated as path names and looked up by
            // name; anything else is looked up by id. Unlike the base override, a failing service
            // call is not logged here before it propagates.
            var design = IsName(stateId) ? _assetStorageService.GetPublicDesignByName(stateId).ConfigureAwait(false).GetAwaiter().GetResult()
                : _assetStorageService.GetPublicDesign(stateId).ConfigureAwait(false).GetAwaiter().GetResult();
            if (design == null)
            {
                _logger.TraceExt($"{logMsg}. Not found", methodName: nameof(GetDesignFromAssetStorage));
                return null;
            }

            _logger.InfoExt($"{logMsg}. Found: size '{design.Size}' date '{design.LastModified:dd/MM/yyyy hh:mm:ss}'", methodName: nameof(GetDesignFromAssetStorage));
            return design;
        }

        protected override System.IO.Stream DownloadStateFromAssetStorage(string id)
        {
            // This blocks until the public download completes. The base class turns a null result
            // into a StateDownloadException.
            return _assetStorageService.DownloadPublicDesign(id).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        protected override DesignDto DeleteStateFromAssetStorage(string id)
        {
            throw new NotImplementedException("Not implemented for public state storage");
        }

        public override IEnumerable<StateInfo> GetStateFileInfos(int? take = default(int?), int? skip = default(int?), string search = null)
        {
            var designs = _assetStorageService.GetPublicDesigns(string.Empty, take, skip, search)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();

            // Public entries expose the design's Name as StateId, whereas the private listing uses
            // Id. The result is materialized into a list, so the query runs once here.
            return designs.Select(
                (publicState) => { return new StateInfo { StateId = publicState.Name, LastModified = publicState.LastModified.DateTime }; })
                .ToList();
        }
    }
}
