/*
 * Hands out reader-writer lockers by name.
 */
namespace Dalrivex.DesignAtoms.Common.Threading
{
    public interface ILockerProvider
    {
        IReaderWriterLocker GetLocker(string name);
    }
}
