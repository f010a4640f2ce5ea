using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    /// <summary>
    /// Image access split into private images, which always take the current user id, and public
    /// images, which take none.
    /// </summary>
    public interface IImageAssetStorageService
    {
        // Private Methods

        /// <summary>
        /// Gets private image asset metadata paged
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="path">Target folder path</param>
        /// <param name="skip">Items to skip</param>
        /// <param name="take">Items to take</param>
        /// <param name="search">Search term</param>
        /// <returns>Private images paged data</returns>
        Task<PagedOfImageDto> GetPrivateImages(string userId, string path, int? skip, int? take, string search = null);

        /// <summary>
        /// Gets private image asset metadata by id
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Image id</param>
        /// <returns>Private image data</returns>
        Task<ImageDto> GetPrivateImage(string userId, string id);

        /// <summary>
        /// Gets private image assed metadata by name
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="name">Image name</param>
        /// <returns>Private image data</returns>
        Task<ImageDto> GetPrivateImageByName(string userId, string name);

        /// <summary>
        /// Downloads private image
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="id">Image id</param>
        /// <returns></returns>
        Task<Stream> DownloadPrivateImage(string userId, string id);

        /// <summary>
        /// Downloads private image
        /// </summary>
        /// <param name="userId">Id of the current user</param>
        /// <param name="name">Image name</param>
        /// <returns></returns>
        Task<Stream> DownloadPrivateImageByName(string userId, string name);

        // Public Methods

        /// <summary>
        /// Get public image metadata by id
        /// </summary>
        /// <param name="id">Image asset id</param>
        /// <returns>Public image metadata</returns>
        Task<ImageDto> GetPublicImage(string id);

        /// <summary>
        /// Get public image metadata by name
        /// </summary>
        /// <param name="name">Image name</param>
        /// <returns>Public image metadata</returns>
        Task<ImageDto> GetPublicImageByName(string name);

        /// <summary>
        /// Get public imagees paged
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <param name="skip">Items to skip</param>
        /// <param name="take">Items to take</param>
        /// <param name="search">Search term</param>
        /// <returns>Public images paged</returns>
        Task<PagedOfImageDto> GetPublicImages(string path, int? skip, int? take, string search = null);

        /// <summary>
        /// Download public image
        /// </summary>
        /// <param name="id">Image id</param>
        /// <returns>Image stream</returns>
        Task<Stream> DownloadPublicImage(string id);

        /// <summary>
        /// Download public image to the output stream
        /// </summary>
        /// <param name="id">Image id</param>
        /// <param name="outputStream">Image download stream</param>
        /// <returns></returns>
        Task DownloadPublicImage(string id, Stream outputStream);

        /// <summary>
        /// Download public image by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Task<Stream> DownloadPublicImageByName(string name);

        /// <summary>
        /// Gets images folder content
        /// </summary>
        /// <param name="path">Path to folder to get content</param>
        /// <returns></returns>
        Task<FolderContentOfImageDto> GetImagesFolderAsync(string path);

        /// <summary>
        /// Updates private or public image metadata
        /// </summary>
        /// <param name="image">Image dto</param>
        /// <returns></returns>
        Task<ImageDto> UpdateImageMetadata(ImageDto image);
    }
}
