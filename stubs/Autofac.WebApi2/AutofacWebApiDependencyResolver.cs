// Stand-in for the Autofac.WebApi2 package, which is not served: Web API's dependency resolver over an Autofac container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;
using Autofac.Core.Lifetime;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// Resolves Web API services from an Autofac container; each request gets its own lifetime scope
    /// tagged as a request scope, so InstancePerRequest registrations live as long as the request.
    /// </summary>
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        private readonly ILifetimeScope _container;
        private readonly IDependencyScope _rootDependencyScope;

        public AutofacWebApiDependencyResolver(ILifetimeScope container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _rootDependencyScope = new AutofacWebApiDependencyScope(container);
        }

        public ILifetimeScope Container => _container;

        public object GetService(Type serviceType) => _rootDependencyScope.GetService(serviceType);

        public IEnumerable<object> GetServices(Type serviceType) => _rootDependencyScope.GetServices(serviceType);

        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyScope(_container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag));
        }

        public void Dispose()
        {
            _rootDependencyScope.Dispose();
        }
    }

    /// <summary>
    /// One Autofac lifetime scope seen as a Web API dependency scope.
    /// </summary>
    public class AutofacWebApiDependencyScope : IDependencyScope
    {
        private readonly ILifetimeScope _lifetimeScope;
        private bool _disposed;

        public AutofacWebApiDependencyScope(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope ?? throw new ArgumentNullException(nameof(lifetimeScope));
        }

        public ILifetimeScope LifetimeScope => _lifetimeScope;

        public object GetService(Type serviceType) => _lifetimeScope.ResolveOptional(serviceType);

        public IEnumerable<object> GetServices(Type serviceType)
        {
            if (!_lifetimeScope.IsRegistered(serviceType))
            {
                return Enumerable.Empty<object>();
            }
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((System.Collections.IEnumerable)_lifetimeScope.Resolve(enumerableType)).Cast<object>();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            // The root scope is the container itself and is left to its owner.
            if (_lifetimeScope.Tag == MatchingScopeLifetimeTags.RequestLifetimeScopeTag)
            {
                _lifetimeScope.Dispose();
            }
        }
    }
}
