// Stand-in for the Elmah.Contrib.WebApi package, which is not served: Web API's unhandled exceptions into ELMAH.
using System.Web;
using System.Web.Http.ExceptionHandling;

namespace Elmah.Contrib.WebApi
{
    /// <summary>
    /// Logs every exception Web API reports to the default ELMAH log.
    /// </summary>
    public class ElmahExceptionLogger : ExceptionLogger
    {
        public override void Log(ExceptionLoggerContext context)
        {
            if (context?.Exception == null)
            {
                return;
            }
            ErrorLog.GetDefault(HttpContext.Current).Log(new Error(context.Exception, HttpContext.Current));
        }
    }
}
