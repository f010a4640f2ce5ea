/*
 * Implements the asset storage contract by forwarding each call, with its arguments unchanged, to
 * one of two injected services and returning that service's result as is. Image operations, both
 * per-user private ones and public ones, go to the image service. Fonts and designs go to the
 * concrete asset storage service. The class keeps no state beyond the two references, so calls
 * need no particular order. Every await uses ConfigureAwait(false), so continuations do not resume
 * on the caller's synchronization context.
 */
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    public class CachedAssetStorageService : IAssetStorageService
    {
        /// <summary>
        /// Typed as the concrete class rather than an interface, and it receives every font and
        /// design call.
        /// </summary>
        private readonly AssetStorageService _assetStorageService;
        /// <summary>
        /// Receives every image call; the public image methods of this class map onto its
        /// explicitly "Public" named methods.
        /// </summary>
        private readonly IImageAssetStorageService _imageAssetStorageService;

        /// <summary>
        /// Both references are stored without checks, so a null one only fails when a call is
        /// routed to it, and because the methods are async that failure surfaces through the
        /// returned task.
        /// </summary>
        public CachedAssetStorageService(
            AssetStorageService assetStorageService,
            IImageAssetStorageService imageAssetStorageService)
        {
            _assetStorageService = assetStorageService;
            _imageAssetStorageService = imageAssetStorageService;
        }

        /// <summary>
        /// skip, take and search may each be null and are passed through untouched; how nulls are
        /// read for paging is decided by the image service.
        /// </summary>
        public async Task<PagedOfImageDto> GetPrivateImages(
            string userId,
            string path,
            int? skip,
            int? take,
            string search = null)
        {
            return await _imageAssetStorageService
                .GetPrivateImages(userId, path, skip, take, search)
                .ConfigureAwait(false);
        }

        public async Task<Stream> DownloadPrivateImage(string userId, string id)
        {
            return await _imageAssetStorageService
                .DownloadPrivateImage(userId, id)
                .ConfigureAwait(false);
        }

        public async Task<Stream> DownloadPrivateImageByName(string userId, string name)
        {
            return await _imageAssetStorageService
                .DownloadPrivateImageByName(userId, name)
                .ConfigureAwait(false);
        }

        public async Task<ImageDto> GetPrivateImage(string userId, string id)
        {
            return await _imageAssetStorageService
                .GetPrivateImage(userId, id)
                .ConfigureAwait(false);
        }

        public async Task<ImageDto> GetPrivateImageByName(string userId, string name)
        {
            return await _imageAssetStorageService
                .GetPrivateImageByName(userId, name)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unqualified image names here map to the public variants, for example DownloadImage("a1")
        /// becomes DownloadPublicImage("a1").
        /// </summary>
        public async Task<Stream> DownloadImage(string id)
        {
            return await _imageAssetStorageService.DownloadPublicImage(id).ConfigureAwait(false);
        }

        /// <summary>
        /// This overload writes into the caller's stream instead of returning a new one; this
        /// method neither creates, rewinds nor disposes outputStream.
        /// </summary>
        public async Task DownloadImage(string id, Stream outputStream)
        {
            await _imageAssetStorageService.DownloadPublicImage(id, outputStream).ConfigureAwait(false);
        }

        public async Task<Stream> DownloadImageByName(string name)
        {
            return await _imageAssetStorageService.DownloadPublicImageByName(name).ConfigureAwait(false);
        }

        public async Task<ImageDto> GetImage(string id)
        {
            return await _imageAssetStorageService.GetPublicImage(id).ConfigureAwait(false);
        }

        public async Task<ImageDto> GetImageByName(string name)
        {
            return await _imageAssetStorageService.GetPublicImageByName(name).ConfigureAwait(false);
        }

        public async Task<PagedOfImageDto> GetImages(
            string path,
            int? skip,
            int? take,
            string search = null)
        {
            return await _imageAssetStorageService
                .GetPublicImages(path, skip, take, search)
                .ConfigureAwait(false);
        }

        public async Task<FolderContentOfImageDto> GetImagesFolderAsync(string path)
        {
            return await _imageAssetStorageService.GetImagesFolderAsync(path).ConfigureAwait(false);
        }

        /// <summary>
        /// The returned DTO is whatever the image service gives back, not the instance passed in,
        /// so callers should use the result rather than assume the argument was updated.
        /// </summary>
        public async Task<ImageDto> UpdateImageMetadata(ImageDto image)
        {
            return await _imageAssetStorageService.UpdateImageMetadata(image).ConfigureAwait(false);
        }

        /// <summary>
        /// From here on every call goes to the concrete asset storage service instead of the image
        /// service.
        /// </summary>
        public async Task<PagedOfFontDto> GetFonts(string path, bool includeSubfolders)
        {
            return await _assetStorageService.GetFonts(path, includeSubfolders).ConfigureAwait(false);
        }

        public async Task<Stream> DownloadFont(string id)
        {
            return await _assetStorageService.DownloadFont(id).ConfigureAwait(false);
        }

        public async Task<FontDto> GetFontById(string id)
        {
            return await _assetStorageService.GetFontById(id).ConfigureAwait(false);
        }

        public async Task<DesignDto> GetPrivateDesign(string userId, string id)
        {
            return await _assetStorageService.GetPrivateDesign(userId, id).ConfigureAwait(false);
        }

        public async Task<DesignDto> GetPrivateDesignByName(string userId, string name)
        {
            return await _assetStorageService.GetPrivateDesignByName(userId, name).ConfigureAwait(false);
        }

        /// <summary>
        /// Here take comes before skip, the reverse of the image listing methods, and the order is
        /// forwarded unchanged, so positional callers must match it, e.g. (user, path, 10, 20)
        /// means take 10, skip 20.
        /// </summary>
        public async Task<ICollection<DesignDto>> GetPrivateDesigns(
            string userId,
            string path,
            int? take = null,
            int? skip = null,
            string search = null)
        {
            return await _assetStorageService
                .GetPrivateDesigns(userId, path, take, skip, search)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The state stream is handed straight through; this method does not read, rewind or
        /// dispose it, and customFields and id reach the service as null when omitted.
        /// </summary>
        public async Task<DesignDto> SavePrivateDesign(
            string userId,
            string folderPath,
            string stateFileName,
            Stream stateStream,
            Dictionary<string, object> customFields = null,
            string id = null)
        {
            return await _assetStorageService
                .SavePrivateDesign(userId, folderPath, stateFileName, stateStream, customFields, id)
                .ConfigureAwait(false);
        }

        public async Task<Stream> DownloadPrivateDesign(string userId, string id)
        {
            return await _assetStorageService.DownloadPrivateDesign(userId, id).ConfigureAwait(false);
        }

        /// <summary>
        /// The source design is identified only by id with no owning user, while targetUserId and
        /// targetStateId describe the copy.
        /// </summary>
        public async Task<DesignDto> CopyPrivateDesign(
            string id,
            string targetUserId,
            string targetStateId)
        {
            return await _assetStorageService
                .CopyPrivateDesign(id, targetUserId, targetStateId)
                .ConfigureAwait(false);
        }

        public async Task<DesignDto> DeletePrivateDesign(string userId, string id)
        {
            return await _assetStorageService.DeletePrivateDesign(userId, id).ConfigureAwait(false);
        }

        public async Task<DesignDto> GetPublicDesign(string id)
        {
            return await _assetStorageService.GetPublicDesign(id).ConfigureAwait(false);
        }

        public async Task<DesignDto> GetPublicDesignByName(string name)
        {
            return await _assetStorageService.GetPublicDesignByName(name).ConfigureAwait(false);
        }

        /// <summary>
        /// Same take-before-skip order as the private listing, forwarded unchanged.
        /// </summary>
        public async Task<ICollection<DesignDto>> GetPublicDesigns(
            string path,
            int? take = null,
            int? skip = null,
            string search = null)
        {
            return await _assetStorageService
                .GetPublicDesigns(path, take, skip, search)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The returned stream comes straight from the asset service; nothing in this class
        /// disposes it.
        /// </summary>
        public async Task<Stream> DownloadPublicDesign(string id)
        {
            return await _assetStorageService.DownloadPublicDesign(id).ConfigureAwait(false);
        }
    }
}
