using System.Collections.ObjectModel;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// A collection of <see cref="Dalrivex.ImageUploader.ThumbnailClientEvent"/> instances.
    /// </summary>
    public class ThumbnailClientEventCollection : Collection<ThumbnailClientEvent>
    {
        /// <summary>
        /// Only this assembly can create instances.
        /// </summary>
        internal ThumbnailClientEventCollection()
        { }
    }
}
