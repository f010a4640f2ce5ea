using System.Collections.Concurrent;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    /// <summary>
    /// Utility class which allows to get lock object by string key
    /// </summary>
    public class NamedLock
    {
        private readonly ConcurrentDictionary<string, object> _lockDict = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Gets lock object by string key
        /// </summary>
        /// <param name="name">item name</param>
        /// <returns>lock object</returns>
        public object GetOrAddLock(string name)
        {
            // The same name always yields the same object until removed, so callers locking on it
            // serialize per name; a null name throws.
            return _lockDict.GetOrAdd(name, s => new object());
        }

        public void RemoveLock(string name)
        {
            // After removal a later call creates a fresh object, so code still locking the old one
            // no longer excludes newcomers.
            _lockDict.TryRemove(name, out var lockObject);
        }
    }
}
