/*
 * Offers the same three image operations as the public provider, but every call also takes a
 * userId alongside the source string.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using System.IO;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model.Items;

    public interface IUserImagesProvider
    {
        Task<ImageMetaData> GetMetadata(string source, string userId);

        Task<Stream> GetStream(string source, string userId);

        Task<bool> IsExists(string source, string userId);
    }
}
