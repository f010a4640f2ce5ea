/*
 * Provides per-key reader/writer locks built on AsyncReaderWriterLock. Acquiring a lock returns a
 * disposable token that releases it. Each key gets its own lock object on first use, and that
 * object stays for the life of the locker. Callers release a lock by disposing its token,
 * typically with using. Until then, writers, or readers and writers, on that key stay blocked.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using NLog;

namespace Dalrivex.DesignAtoms.Common.Threading
{
    public class ReaderWriterLocker : IReaderWriterLocker
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly ConcurrentDictionary<string, AsyncReaderWriterLock> _lockersDictionary = new ConcurrentDictionary<string, AsyncReaderWriterLock>();

        public IDisposable AcquireWriteLock(string objectKey)
        {
            // Blocks the calling thread until the async acquire completes. ConfigureAwait(false)
            // in the async method means it does not need the caller's context to finish.
            return AcquireWriteLockAsync(objectKey).GetAwaiter().GetResult();
        }


        public IDisposable AcquireReadLock(string objectKey)
        {
            return AcquireReadLockAsync(objectKey).GetAwaiter().GetResult();
        }

        public async Task<IDisposable> AcquireWriteLockAsync(string objectKey)
        {
            AsyncReaderWriterLock readerWriterLock = _lockersDictionary.GetOrAdd(objectKey,
                                                                                 CreateReaderWriterLock);
            await readerWriterLock.AcquireWriterLock().ConfigureAwait(false);
            return new ReaderWriterLockToken(readerWriterLock, true);
        }

        public async Task<IDisposable> AcquireReadLockAsync(string objectKey)
        {
            AsyncReaderWriterLock readerWriterLock = _lockersDictionary.GetOrAdd(objectKey,
                                                                                 CreateReaderWriterLock);
            await readerWriterLock.AcquireReaderLock().ConfigureAwait(false);
            return new ReaderWriterLockToken(readerWriterLock, false);
        }

        private AsyncReaderWriterLock CreateReaderWriterLock(string arg)
        {
            return new AsyncReaderWriterLock();
        }
    }

    internal class ReaderWriterLockToken: IDisposable
    {
        private readonly AsyncReaderWriterLock _lockObject;
        private readonly bool _isWrite;
        /// <summary>
        /// Makes a second Dispose a no-op, so each token releases its lock once.
        /// </summary>
        private bool _disposed;

        public ReaderWriterLockToken(AsyncReaderWriterLock lockObject, bool isWrite)
        {
            _lockObject = lockObject;
            _isWrite = isWrite;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Releases the kind of lock this token was created for.
            if (_isWrite)
            {
                _lockObject.ReleaseWriterLock();
            }
            else
            {
                _lockObject.ReleaseReaderLock();
            }

            _disposed = true;
        }
    }
}
