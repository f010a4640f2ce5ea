/*
 * A per-file boolean flag keyed by file id, set with SetProtection and read back with IsProtected.
 */
namespace Dalrivex.DesignEditor.Code
{
    public interface IFileProtectionProvider
    {
        void SetProtection(string fileId, bool value);

        bool IsProtected(string fileId);
    }
}
