/*
 * File storage whose individual files can be marked protected or unprotected, with a query for
 * that flag.
 */
namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    public interface IProtectableFileStorage : IFileStorage
    {
        void SetProtection(string fileId, bool value);

        bool IsProtected(string fileId);
    }
}
