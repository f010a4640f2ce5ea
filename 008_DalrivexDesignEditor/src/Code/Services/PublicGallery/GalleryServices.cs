namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    /// <summary>
    /// The gallery of public images shared by all users.
    /// </summary>
    public interface IPublicGalleryService : IGalleryService
    {
    }

    /// <summary>
    /// The gallery of one user's own images.
    /// </summary>
    public interface IPrivateGalleryService : IGalleryService
    {
    }
}
