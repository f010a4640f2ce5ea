// Stand-in for the Autofac.WebApi2 package, which is not served: action filters resolved from the container.
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Autofac.Integration.WebApi
{
    /// <summary>
    /// An action filter whose instances come from the request's lifetime scope, so it can take
    /// constructor dependencies. ActionFilterAttribute's async methods match this interface.
    /// </summary>
    public interface IAutofacActionFilter
    {
        Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken);

        Task OnActionExecutedAsync(HttpActionExecutedContext actionExecutedContext, CancellationToken cancellationToken);
    }
}
