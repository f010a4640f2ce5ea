/*
 * Extends the NLog wrapper so that errors are also written to Elmah, and adds issue notifications
 * that are logged and optionally emailed to a configured address. Elmah accepts only exceptions,
 * so plain messages are wrapped in ErrorMessage before being handed over. An error therefore goes
 * to Elmah first, and then through the base class to Application Insights and NLog.
 */
using System;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Mail;
using Elmah;

namespace Dalrivex.DesignEditor.Code.Logger
{
    public class CcLogger : NLogWrapper, ILogger
    {
        private readonly ISpConfiguration _spConfiguration;

        public CcLogger(ISpConfiguration spConfiguration)
        {
            _spConfiguration = spConfiguration;
        }

        /// <summary>
        /// Elmah logging runs before the base call, so a message reaches Elmah even if the later
        /// sinks fail.
        /// </summary>
        public override void Error(string message)
        {
            ElmahLog(new ErrorMessage(message));
            base.Error(message);
        }

        public override void Error(string message, Exception ex)
        {
            ElmahLog(new ErrorMessage(message, ex));
            base.Error(message, ex);
        }

        public void IssueNotification(string message, string subject = "Customer`s Canvas issue notification", Exception ex = null,
            LogLevel logLevel = LogLevel.Error)
        {
            LogUtils.LogIssueNotification(this, message, subject, ex, logLevel);

            // When no address is configured, the notification is only logged.
            var notificationMail = _spConfiguration.IssueNotificationEmail;
            if (string.IsNullOrWhiteSpace(notificationMail)) return;

            // Mail is sent on a background task so the caller is not delayed. A send failure is
            // logged as a warning and never reaches the caller. The mail configuration folder is
            // mapped here: the background task has no request to map it against.
            var configurationFolder = System.Web.Hosting.HostingEnvironment.MapPath("~/Configuration/email");
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Sender.Send(configurationFolder, new[] { notificationMail }, subject, message);
                }
                catch (Exception e)
                {
                    Warning("Send issue notification failed", e);
                }
            });
        }

        /// <summary>
        /// Passing null selects the default error log without an HTTP context. If no default log
        /// exists, the null-conditional call skips logging.
        /// </summary>
        private void ElmahLog(Exception ex)
        {
            var error = new Error(ex);
            ErrorLog.GetDefault(null)?.Log(error);
        }

        /// <summary>
        /// These types exist only so that text can be carried as an Exception into exception-based
        /// sinks, as ElmahLog does with ErrorMessage.
        /// </summary>
        public class TraceMessage : Exception
        {
            public TraceMessage(string message) : base(message)
            {
            }

            public TraceMessage(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        public class WarningMessage : Exception
        {
            public WarningMessage(string message) : base(message)
            {
            }

            public WarningMessage(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        public class ErrorMessage : Exception
        {
            public ErrorMessage(string message) : base(message)
            {
            }

            public ErrorMessage(string message, Exception innerException) : base(message, innerException)
            {
            }
        }
    }
}
