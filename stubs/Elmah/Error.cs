// Stand-in for the Elmah package, which is not served: one recorded error.
using System;
using System.Web;

namespace Elmah
{
    /// <summary>
    /// An exception as logged: its type, message, full text, source, host, user and time.
    /// </summary>
    [Serializable]
    public sealed class Error
    {
        public Error(Exception e) : this(e, HttpContext.Current)
        {
        }

        public Error(Exception e, HttpContext context)
        {
            Exception = e ?? throw new ArgumentNullException(nameof(e));
            var baseException = e.GetBaseException();
            HostName = System.Environment.MachineName;
            Type = baseException.GetType().FullName;
            Message = baseException.Message;
            Source = baseException.Source;
            Detail = e.ToString();
            Time = DateTime.Now;
            StatusCode = (e as HttpException)?.GetHttpCode() ?? 0;
            try
            {
                User = context?.User?.Identity?.Name ?? string.Empty;
            }
            catch (HttpException)
            {
                User = string.Empty;
            }
        }

        public Exception Exception { get; }
        public string ApplicationName { get; set; }
        public string HostName { get; set; }
        public string Type { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public string Detail { get; set; }
        public string User { get; set; }
        public DateTime Time { get; set; }
        public int StatusCode { get; set; }
    }
}
