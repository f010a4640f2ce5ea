/*
 * Hands out one TaskFactory per name, each running on its own
 * LimitedConcurrencyLevelTaskScheduler, and caches it in a concurrent dictionary so that callers
 * asking for the same name share one concurrency limit.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class TaskFactoryProvider : ITaskFactoryProvider
    {
        private readonly ConcurrentDictionary<string, TaskFactory> _taskFactories = new ConcurrentDictionary<string, TaskFactory>();

        public TaskFactory GetTaskFactory(string name, int maxConcurrentTasks)
        {
            if (maxConcurrentTasks <= 0)
            {
                throw new ArgumentOutOfRangeException("maxConcurrentTasks", maxConcurrentTasks, "MaxConcurrentTasks parameter must be positive.");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name must not be null or empty", "name");
            }


            // The cache is keyed on the name alone, so a later call with the same name but a
            // different maxConcurrentTasks gets the factory built by the first call. Under
            // contention GetOrAdd may run the delegate more than once, but only one factory is
            // stored and returned.
            return this._taskFactories.GetOrAdd(
                    name,
                    n => new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(maxConcurrentTasks)
                ));
        }
    }
}
