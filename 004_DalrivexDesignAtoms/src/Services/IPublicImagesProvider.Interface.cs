/*
 * Checks existence, opens a stream and reads metadata for an image source identified by its source
 * string alone.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using System.IO;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model.Items;

    public interface IPublicImagesProvider
    {
        Task<bool> IsExists(string source);

        Task<Stream> GetStream(string source);

        Task<ImageMetaData> GetMetadata(string source);
    }
}
