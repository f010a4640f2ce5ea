using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Common.Threading
{
    /// <summary>
    /// A reader/writer lock acquired asynchronously: many readers or one writer hold it at a time.
    /// Waiting writers go first, so a steady flow of readers cannot starve them.
    /// </summary>
    public class AsyncReaderWriterLock
    {
        private readonly object _sync = new object();
        private readonly Queue<TaskCompletionSource<bool>> _waitingWriters = new Queue<TaskCompletionSource<bool>>();
        private readonly Queue<TaskCompletionSource<bool>> _waitingReaders = new Queue<TaskCompletionSource<bool>>();
        private int _readers;
        private bool _writerActive;

        public Task AcquireReaderLock()
        {
            lock (_sync)
            {
                if (!_writerActive && _waitingWriters.Count == 0)
                {
                    _readers++;
                    return Task.CompletedTask;
                }

                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waitingReaders.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public Task AcquireWriterLock()
        {
            lock (_sync)
            {
                if (!_writerActive && _readers == 0)
                {
                    _writerActive = true;
                    return Task.CompletedTask;
                }

                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waitingWriters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void ReleaseReaderLock()
        {
            lock (_sync)
            {
                _readers--;
                if (_readers == 0 && _waitingWriters.Count > 0)
                {
                    _writerActive = true;
                    _waitingWriters.Dequeue().SetResult(true);
                }
            }
        }

        public void ReleaseWriterLock()
        {
            lock (_sync)
            {
                if (_waitingWriters.Count > 0)
                {
                    _waitingWriters.Dequeue().SetResult(true);
                    return;
                }

                _writerActive = false;
                while (_waitingReaders.Count > 0)
                {
                    _readers++;
                    _waitingReaders.Dequeue().SetResult(true);
                }
            }
        }
    }
}
