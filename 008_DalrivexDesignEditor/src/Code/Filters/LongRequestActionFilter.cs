/*
 * Times each Web API action and logs the ones that run long, both while they are still running and
 * after they finish. OnActionExecuting builds a LongRequestActionFilterContext with a stopwatch
 * and a one-shot timer, and stores it in the action arguments under a fixed key. OnActionExecuted
 * reads that context back and stops both. It logs a "Done" line when the threshold was reached and
 * reports the elapsed time to the request counter service. If the timer fires first, an
 * "Executing" line is logged from a thread pool thread while the action is still running.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignEditor.Code.Configuration;
using Autofac.Integration.WebApi;
using NLog;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class LongRequestActionFilter : ActionFilterAttribute, IAutofacActionFilter
    {
        private static readonly NLog.Logger _logger = LogManager.GetLogger("LongRequest");

        private readonly IRequestCounterService _requestCounterService;

        /// <summary>
        /// Threshold in seconds. It is used both as the timer's due time and as the limit for the
        /// "Done" log line.
        /// </summary>
        private readonly double _longRequestTime;


        public LongRequestActionFilter(IRequestCounterService requestCounterService, ISpConfiguration spConfiguration)
        {
            _requestCounterService = requestCounterService;
            // 3 seconds is used when no configuration is supplied.
            _longRequestTime = spConfiguration?.LongRequestTime ?? 3;
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var stopwatch = new Stopwatch();
            var context = new LongRequestActionFilterContext
            {
                Stopwatch = stopwatch,
                StartTime = DateTime.Now,
                ActionContext = actionContext,
                Id = Guid.NewGuid()
            };

            // An infinite period makes the timer fire at most once. With a threshold of 3, a
            // 5-second action logs "Executing" at about 3 s and "Done" when it ends.
            context.Timer = new Timer(OnTimerCallback, context, TimeSpan.FromSeconds(_longRequestTime),
                Timeout.InfiniteTimeSpan);

            // This key must match the one read in OnActionExecuted. Keeping the state in the
            // action arguments ties it to this request rather than to the filter instance.
            actionContext.ActionArguments["LongRequestActionFilter"] = context;

            stopwatch.Start();

            var requestDescription = new RequestDescription(actionContext);

            _logger.TraceExt($"LongRequestActionFilter action started {requestDescription.Controller}.{requestDescription.Action}",
                methodName: nameof(OnActionExecuting));
        }

        private void OnTimerCallback(object state)
        {
            try
            {
                var context = (LongRequestActionFilterContext) state;
                // Disposing the timer here releases it once it has fired. Log then reads the
                // stopwatch while it is still running.
                context.Timer.Dispose();
                Log(context, false);
            }
            catch (Exception ex)
            {
                // Without this catch, an exception thrown on the timer's thread pool thread would
                // go unhandled.
                _logger.ErrorExt(ex, ex.Message, methodName: nameof(OnTimerCallback));
            }
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            try
            {
                // If the key is absent, the cast or lookup throws. The catch below logs it, and
                // the request is then neither logged nor counted.
                var context = (LongRequestActionFilterContext) actionExecutedContext.ActionContext.ActionArguments["LongRequestActionFilter"];
                context.Stopwatch.Stop();
                // Disposing the timer cancels a callback that has not fired yet. Timer.Dispose
                // tolerates a second call after OnTimerCallback has already disposed it.
                context.Timer.Dispose();

                // The comparison is >=, so a request that takes exactly the threshold is logged as
                // "Done".
                if (context.Stopwatch.Elapsed.TotalSeconds >= _longRequestTime)
                {
                    Log(context, true);
                }

                var description = new RequestDescription(context.ActionContext);
                // The counter key has the form "[GET]Controller.Action", so the same action called
                // with different methods is counted separately.
                var action = $"[{description.Method}]{description.Controller}.{description.Action}";
                _requestCounterService?.AddRequest(action, context.Stopwatch.Elapsed);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, ex.Message, methodName: nameof(OnActionExecuted));
            }
        }

        /// <summary>
        /// finished picks "Done" for completed requests and "Executing" for timer reports. The
        /// shared Id links both lines of one request.
        /// </summary>
        private void Log(LongRequestActionFilterContext context, bool finished)
        {
            var startTime = context.StartTime;
            var executionTime = context.Stopwatch.Elapsed;
            var description = new RequestDescription(context.ActionContext);

            var status = finished ? "Done" : "Executing";

            _logger.InfoExt(
                $"[{context.Id}] {status} {description.Method} {description.Controller}.{description.Action} ({description.Uri}) execution time: {executionTime} started: {startTime:o}",
                methodName: nameof(Log));
        }

        /// <summary>
        /// Holds the names and URI used in log lines and counter keys.
        /// </summary>
        private class RequestDescription
        {
            public string Action { get; }

            public string Controller { get; }

            public HttpMethod Method { get; }

            public Uri Uri { get; }

            public RequestDescription(HttpActionContext actionContext)
            {
                Controller = actionContext.ControllerContext.ControllerDescriptor.ControllerName;
                Action = actionContext.ActionDescriptor.ActionName;
                Method = actionContext.Request.Method;
                Uri = actionContext.Request.RequestUri;
            }
        }
    }
}
