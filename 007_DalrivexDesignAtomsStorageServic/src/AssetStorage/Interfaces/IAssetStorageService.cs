using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces
{
    /// <summary>
    /// Facade over the asset storage clients for fonts, images and designs. Public methods take no
    /// user id; private ones always take userId first.
    /// </summary>
    public interface IAssetStorageService
    {
        /// <summary>
        /// Gets collection of public fonts metadata
        /// from a specific folder.
        /// </summary>
        Task<PagedOfFontDto> GetFonts(string path, bool includeSubfolders);

        /// <summary>
        /// Downloads font from the Asset Storage service
        /// by font asset ID.
        /// </summary>
        /// <param name="id">Font asset ID.</param>
        Task<Stream> DownloadFont(string id);
        /// <summary>
        /// Returns font metadata only; use DownloadFont for the file content.
        /// </summary>
        Task<FontDto> GetFontById(string id);

        /// <summary>
        /// Downloads public or private image from the Asset Storage
        /// by it's string unique identifier given at upload.
        /// Public image used by default.
        /// </summary>
        /// <param name="id">Image asset ID.</param>
        Task<Stream> DownloadImage(string id);

        /// <summary>
        /// Downloads public or private image from the Asset Storage
        /// by it's string unique identifier given at upload to the
        /// specified stream.
        /// Public image used by default.
        /// </summary>
        /// <param name="id">Image asset ID.</param>
        /// <param name="outputStream">Stream image will be downloaded to.</param>
        Task DownloadImage(string id, Stream outputStream);
        /// <summary>
        /// Downloads public or private image from the Asset Storage
        /// by it's string unique identifier given at upload.
        /// Public image used by default.
        /// </summary>
        /// <param name="name">Image name.</param>
        Task<Stream> DownloadImageByName(string name);

        /// <summary>
        /// Get asset metadata by ID for public image
        /// </summary>
        Task<ImageDto> GetImage(string id);

        /// <summary>
        /// Get asset metadata by name for public image
        /// </summary>
        Task<ImageDto> GetImageByName(string name);

        /// <summary>
        /// Gets images metadata paged
        /// </summary>
        Task<PagedOfImageDto> GetImages(string path, int? skip, int? take, string search = null);

        /// <summary>
        /// Gets images folder content
        /// </summary>
        /// <param name="path">Path to image folder to get content</param>
        /// <returns></returns>
        Task<FolderContentOfImageDto> GetImagesFolderAsync(string path);

        /// <summary>
        /// Updates public or private image metadata
        /// </summary>
        /// <param name="image">Image dto</param>
        /// <returns></returns>
        Task<ImageDto> UpdateImageMetadata(ImageDto image);

        /// <summary>
        /// Gets private images metadata paged
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="path">Folder path</param>
        /// <param name="skip">items to skip</param>
        /// <param name="take">Items to take</param>
        /// <param name="search">Search term</param>
        /// <returns>Private images paged</returns>
        Task<PagedOfImageDto> GetPrivateImages(string userId, string path, int? skip, int? take, string search = null);

        /// <summary>
        /// Gets private image metadata by id
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Image id</param>
        /// <returns>Private image metadata</returns>
        Task<ImageDto> GetPrivateImage(string userId, string id);

        /// <summary>
        /// Gets private image metadata by name
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="name">Image name</param>
        /// <returns>Private image metadata</returns>
        Task<ImageDto> GetPrivateImageByName(string userId, string name);

        /// <summary>
        /// Downloads private image
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Image id</param>
        /// <returns></returns>
        Task<Stream> DownloadPrivateImage(string userId, string id);

        /// <summary>
        /// Downloads private image by name
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="name"></param>
        /// <returns></returns>
        Task<Stream> DownloadPrivateImageByName(string userId, string name);

        /// <summary>
        /// Get design asset metadata by ID for public design
        /// </summary>
        Task<DesignDto> GetPublicDesign(string id);

        /// <summary>
        /// Get design asset metadata by name for public design
        /// </summary>
        Task<DesignDto> GetPublicDesignByName(string name);

        /// <summary>
        /// Get design asset metadata for public asset
        /// </summary>
        Task<ICollection<DesignDto>> GetPublicDesigns(string path, int? take = null, int? skip = null, string search = null);

        /// <summary>
        /// Downloads public design
        /// </summary>
        /// <param name="id">Design id</param>
        /// <returns>Stream of design state</returns>
        Task<Stream> DownloadPublicDesign(string id);

        /// <summary>
        /// Gets private design metadata by id
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Design id</param>
        /// <returns></returns>
        Task<DesignDto> GetPrivateDesign(string userId, string id);

        /// <summary>
        /// Gets private design metadata by name
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="name">Design name</param>
        /// <returns></returns>
        Task<DesignDto> GetPrivateDesignByName(string userId, string name);

        /// <summary>
        /// Gets private designs metadata paged
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="path">Folder path</param>
        /// <param name="take">Items to take</param>
        /// <param name="skip">Items to skip</param>
        /// <param name="search">Search term</param>
        /// <returns></returns>
        Task<ICollection<DesignDto>> GetPrivateDesigns(string userId, string path, int? take = null, int? skip = null, string search = null);

        /// <summary>
        /// Saves private design by the specified parameters
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="folderPath">Folder path</param>
        /// <param name="stateFileName">Design name</param>
        /// <param name="stateStream">Design state stream</param>
        /// <param name="customFields">Custom fields</param>
        /// <param name="id">Design metadata id</param>
        /// <returns></returns>
        Task<DesignDto> SavePrivateDesign(string userId, string folderPath, string stateFileName, Stream stateStream, Dictionary<string, object> customFields = null,
            string id = null);

        /// <summary>
        /// Downloads design stream
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Design id</param>
        /// <returns></returns>
        Task<Stream> DownloadPrivateDesign(string userId, string id);

        /// <summary>
        /// Copies design to another user and state
        /// </summary>
        /// <param name="id">Design id to copy from</param>
        /// <param name="targetUserId">Id of the user to copy to</param>
        /// <param name="targetStateId">Design id to copy to</param>
        /// <returns></returns>
        Task<DesignDto> CopyPrivateDesign(string id, string targetUserId, string targetStateId);

        /// <summary>
        /// Deletes private design files and metadata
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Design id</param>
        /// <returns></returns>
        Task<DesignDto> DeletePrivateDesign(string userId, string id);
    }
}
