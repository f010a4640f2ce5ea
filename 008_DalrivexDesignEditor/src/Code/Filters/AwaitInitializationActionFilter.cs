/*
 * Holds each Web API action until the font service reports ready, resolving that service from the
 * request's dependency scope. OnActionExecutingAsync reads the state of the readiness task: a
 * faulted task sets a 500 response at once, an unfinished task is awaited through
 * WaitForCompletion, and a task that has finished without fault lets the action run with no
 * further work. Each failure path goes through SetErrorResponse, so every caller receives the same
 * error body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignEditor.Code.Controllers;
using Autofac.Integration.WebApi;
using NLog;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class AwaitInitializationActionFilter : ActionFilterAttribute, IAutofacActionFilter
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken) {
            // The base filter runs first, so the readiness check follows whatever the base
            // implementation does.
            await base.OnActionExecutingAsync(actionContext, cancellationToken).ConfigureAwait(false);
            var fontService = (IFontService) actionContext.Request.GetDependencyScope().GetService(typeof(IFontService));
            // The task is taken without being awaited so that its status can be logged and
            // branched on, which keeps already-ready requests free of the wait logging and
            // measurement.
            var waitInitTask = fontService.WaitUntilReadyAsync();
            _logger.Info($"OnActionExecutingAsync {GetActionName(actionContext)} fontService task status {waitInitTask.Status}");
            if (waitInitTask.IsFaulted) {
                SetErrorResponse(actionContext);
            } else if(!waitInitTask.IsCompleted)
                await WaitForCompletion(actionContext, waitInitTask);
        }

        private string GetActionName(HttpActionContext actionContext) {
            var d = actionContext.ActionDescriptor;
            return $"{d.ControllerDescriptor.ControllerName}.{d.ActionName}";
        }

        /// <summary>
        /// Awaits the unfinished readiness task inside a request-counter measurement. On success it
        /// returns and leaves the response unset; on an exception it logs and sets the error
        /// response. The finally block logs the end in both cases.
        /// </summary>
        private async Task WaitForCompletion(HttpActionContext actionContext, Task waitInitTask) {
            try {
                _logger.InfoExt($"InitializationActionFilter - {GetActionName(actionContext)} wait fontService Initialization begin");
                var requestCounterService = (IRequestCounterService) actionContext.Request.GetDependencyScope().GetService(typeof(IRequestCounterService));
                // The measurement scope encloses only the await, so the recorded time is the time
                // spent waiting for the font service.
                using (requestCounterService.MeasureMethod("fontService.WaitUntilReadyAsync")) {
                    try {
                        await waitInitTask.ConfigureAwait(false);
                        return;
                    } catch (Exception e) {
                        _logger.ErrorExt(e, $"InitializationActionFilter - {GetActionName(actionContext)} wait fontService Initialization exception");
                        SetErrorResponse(actionContext);
                    }
                }
            } finally {
                _logger.InfoExt($"InitializationActionFilter - {GetActionName(actionContext)} wait fontService Initialization end");
            }
        }
        /// <summary>
        /// Assigning Response short-circuits the pipeline, so the action method is skipped and this
        /// 500 response is returned.
        /// </summary>
        private void SetErrorResponse(HttpActionContext actionContext) {
            actionContext.Response = ControllerHelper.ErrorMessageToResponse("Failed to initialize font service", HttpStatusCode.InternalServerError);
        }
    }
}
