/*
 * Hands out one ReaderWriterLocker per name, creating it on first request and returning the same
 * instance for every later request with that name.
 */
using System.Collections.Concurrent;

namespace Dalrivex.DesignAtoms.Common.Threading
{
    public class LockerProvider : ILockerProvider
    {
        private readonly ConcurrentDictionary<string, IReaderWriterLocker> _lockers = new ConcurrentDictionary<string, IReaderWriterLocker>();

        public IReaderWriterLocker GetLocker(string name)
        {
            return _lockers.GetOrAdd(name, CreateLocker);
        }

        private IReaderWriterLocker CreateLocker(string name)
        {
            return new ReaderWriterLocker();
        }
    }
}
