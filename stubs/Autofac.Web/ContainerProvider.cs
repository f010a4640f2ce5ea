// Stand-in for the Autofac.Web package, which is not served: the application's container and the per-request scope.
using System;
using System.Web;
using Autofac.Core.Lifetime;

namespace Autofac.Integration.Web
{
    /// <summary>
    /// Implemented by the HttpApplication (Global) to hand its container provider to the modules.
    /// </summary>
    public interface IContainerProviderAccessor
    {
        IContainerProvider ContainerProvider { get; }
    }

    public interface IContainerProvider
    {
        ILifetimeScope ApplicationContainer { get; }

        /// <summary>
        /// The current request's lifetime scope, begun on first use.
        /// </summary>
        ILifetimeScope RequestLifetime { get; }

        void EndRequestLifetime();
    }

    public class ContainerProvider : IContainerProvider
    {
        private static readonly object RequestLifetimeKey = new object();
        private readonly ILifetimeScope _applicationContainer;

        public ContainerProvider(ILifetimeScope applicationContainer)
        {
            _applicationContainer = applicationContainer ?? throw new ArgumentNullException(nameof(applicationContainer));
        }

        public ILifetimeScope ApplicationContainer => _applicationContainer;

        public ILifetimeScope RequestLifetime
        {
            get
            {
                var items = HttpContext.Current?.Items;
                if (items == null)
                {
                    return _applicationContainer;
                }
                if (!(items[RequestLifetimeKey] is ILifetimeScope scope))
                {
                    scope = _applicationContainer.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag);
                    items[RequestLifetimeKey] = scope;
                }
                return scope;
            }
        }

        public void EndRequestLifetime()
        {
            var items = HttpContext.Current?.Items;
            if (items?[RequestLifetimeKey] is ILifetimeScope scope)
            {
                items.Remove(RequestLifetimeKey);
                scope.Dispose();
            }
        }
    }
}
