namespace Dalrivex.AssetStorage
{
    /// <summary>
    /// Message sent by the Asset Storage when public fonts are created, updated or deleted.
    /// </summary>
    public interface IFontNotification : IAssetStorageNotification<FontDto>
    {
    }

    /// <summary>
    /// Message sent by the Asset Storage when public designs are created, updated or deleted.
    /// </summary>
    public interface IDesignNotification : IAssetStorageNotification<DesignDto>
    {
    }

    /// <summary>
    /// Message sent by the Asset Storage when public images are created, updated or deleted.
    /// </summary>
    public interface IImageNotification : IAssetStorageNotification<ImageDto>
    {
    }

    /// <summary>
    /// Request the Asset Storage sends to its consumers, such as a validation request for a new
    /// asset.
    /// </summary>
    public interface IAssetStorageRequest
    {
    }
}
