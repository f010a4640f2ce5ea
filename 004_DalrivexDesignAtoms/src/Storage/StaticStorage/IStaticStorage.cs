/*
 * Read-only access to static files: an existence check and a read stream, both by static storage
 * id.
 */
namespace Dalrivex.DesignAtoms.Storage.StaticStorage
{
    using System.IO;

    public interface IStaticStorage
    {
        bool FileExists(string staticStorageId);

        Stream GetReadStream(string staticStorageId);
    }
}
