/*
 * Per-request state that LongRequestActionFilter keeps in the action arguments, shared by its
 * action callbacks and its timer callback.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Web.Http.Controllers;

namespace Dalrivex.DesignEditor.Code.Filters
{
    public class LongRequestActionFilterContext
    {
        public Stopwatch Stopwatch { get; set; }

        public DateTime StartTime { get; set; }

        public Timer Timer { get; set; }

        public HttpActionContext ActionContext { get; set; }

        public Guid Id { get; set; }
    }
}
