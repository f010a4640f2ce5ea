/*
 * Read and write locks per object key, sync or async; the returned IDisposable stands for the held
 * lock.
 */
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Common.Threading
{
    public interface IReaderWriterLocker
    {
        IDisposable AcquireWriteLock(string objectKey);

        IDisposable AcquireReadLock(string objectKey);

        Task<IDisposable> AcquireWriteLockAsync(string objectKey);

        Task<IDisposable> AcquireReadLockAsync(string objectKey);
    }
}
