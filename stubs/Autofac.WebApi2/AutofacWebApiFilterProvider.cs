// Stand-in for the Autofac.WebApi2 package, which is not served: the filter provider for container-registered filters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Autofac.Core;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// Gives Web API the attribute filters (as its own provider does) and, for each action whose
    /// controller a registered IAutofacActionFilter is meant for, one filter that runs them.
    /// </summary>
    public class AutofacWebApiFilterProvider : ActionDescriptorFilterProvider, IFilterProvider
    {
        private readonly ILifetimeScope _rootLifetimeScope;

        public AutofacWebApiFilterProvider(ILifetimeScope rootLifetimeScope)
        {
            _rootLifetimeScope = rootLifetimeScope;
        }

        public new IEnumerable<FilterInfo> GetFilters(HttpConfiguration configuration, HttpActionDescriptor actionDescriptor)
        {
            var filters = base.GetFilters(configuration, actionDescriptor).ToList();
            var controllerType = actionDescriptor.ControllerDescriptor?.ControllerType;
            if (controllerType == null)
            {
                return filters;
            }

            var registrations = _rootLifetimeScope.ComponentRegistry
                .RegistrationsFor(new TypedService(typeof(IAutofacActionFilter)))
                .Where(r => r.Metadata.TryGetValue(RegistrationExtensions.ActionFilterMetadataKey, out var target)
                            && target is Type targetType && targetType.IsAssignableFrom(controllerType))
                .ToList();
            if (registrations.Count > 0)
            {
                filters.Add(new FilterInfo(new ActionFilterWrapper(_rootLifetimeScope, registrations), FilterScope.Controller));
            }
            return filters;
        }
    }

    /// <summary>
    /// Resolves the registered filters from the request's lifetime scope and runs them around the
    /// action: OnActionExecutingAsync in registration order, OnActionExecutedAsync in reverse.
    /// </summary>
    internal class ActionFilterWrapper : IActionFilter
    {
        private readonly ILifetimeScope _rootLifetimeScope;
        private readonly IReadOnlyList<IComponentRegistration> _registrations;

        public ActionFilterWrapper(ILifetimeScope rootLifetimeScope, IReadOnlyList<IComponentRegistration> registrations)
        {
            _rootLifetimeScope = rootLifetimeScope;
            _registrations = registrations;
        }

        public bool AllowMultiple => true;

        public async Task<HttpResponseMessage> ExecuteActionFilterAsync(HttpActionContext actionContext, CancellationToken cancellationToken, Func<Task<HttpResponseMessage>> continuation)
        {
            var scope = (actionContext.Request.GetDependencyScope() as AutofacWebApiDependencyScope)?.LifetimeScope ?? _rootLifetimeScope;
            var filters = _registrations
                .Select(r => (IAutofacActionFilter)scope.ResolveComponent(r, Enumerable.Empty<Parameter>()))
                .ToList();

            foreach (var filter in filters)
            {
                await filter.OnActionExecutingAsync(actionContext, cancellationToken).ConfigureAwait(false);
                if (actionContext.Response != null)
                {
                    return actionContext.Response;
                }
            }

            HttpActionExecutedContext executedContext;
            try
            {
                var response = await continuation().ConfigureAwait(false);
                executedContext = new HttpActionExecutedContext(actionContext, null) { Response = response };
            }
            catch (Exception exception)
            {
                executedContext = new HttpActionExecutedContext(actionContext, exception);
            }

            for (var i = filters.Count - 1; i >= 0; i--)
            {
                await filters[i].OnActionExecutedAsync(executedContext, cancellationToken).ConfigureAwait(false);
            }

            if (executedContext.Response == null && executedContext.Exception != null)
            {
                ExceptionDispatchInfo.Capture(executedContext.Exception).Throw();
            }
            return executedContext.Response;
        }
    }
}
