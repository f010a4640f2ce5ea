using System;
using System.Threading;

namespace Dalrivex.DesignAtoms.Common.Singleton
{
    /// <summary>
    /// Creates the instance with the given function on first request, once even when threads race,
    /// and returns that same instance afterwards.
    /// </summary>
    public class SingletonFactory<T> where T : class
    {
        private readonly Lazy<T> _instance;

        public SingletonFactory(Func<T> create)
        {
            _instance = new Lazy<T>(create, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public T GetInstance()
        {
            return _instance.Value;
        }
    }
}
