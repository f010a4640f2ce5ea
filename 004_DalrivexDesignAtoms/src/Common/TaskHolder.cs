/*
 * Invokes the stored task-producing delegate on the first TryRun call and keeps its task for later
 * retrieval as Task<T>.
 */
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Common
{
    internal class TaskHolder
    {
        private Func<Task> _taskAction;
        private Task _task;
        private readonly object _lockObject = new object();

        public TaskHolder(Func<Task> taskAction)
        {
            _taskAction = taskAction;
        }

        public Task<T> GetTask<T>()
        {
            // Returns null before a successful TryRun.
            return (Task<T>)_task;
        }

        public bool TryRun()
        {
            if (_task != null)
            {
                return false;
            }
            lock (_lockObject)
            {
                // Checked again under the lock so two threads that both passed the unlocked check
                // don't both invoke the delegate.
                if (_task != null)
                {
                    return false;
                }
                _task = _taskAction();

                return true;
            }
        }
    }
}
