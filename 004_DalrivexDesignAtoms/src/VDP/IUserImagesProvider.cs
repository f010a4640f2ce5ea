/*
 * Declares asynchronous lookups that check existence, open a stream, and fetch metadata for an
 * image keyed by source and user id.
 */
using Dalrivex.DesignAtoms.Model.Items;
using System.IO;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.VDP
{
    public interface IUserImagesProvider
    {
        Task<bool> IsExists(string source, string userId);
        Task<Stream> GetStream(string source, string userId);
        Task<ImageMetaData> GetMetadata(string source, string userId);
    }
}
