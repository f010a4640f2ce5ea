/*
 * Formats Trace, Warning and Error messages with a local timestamp and a level tag, and writes
 * them to System.Diagnostics.Debug. The private constructor means callers reach the logger only
 * through Instance, which is served by a SingletonFactory. IssueNotification passes the call to
 * LogUtils, which calls back into this logger's level methods.
 */
using System;
using System.Diagnostics;
using Dalrivex.DesignAtoms.Common.Singleton;

namespace Dalrivex.DesignAtoms.Services.Logger
{
    public class DotNetDebugLogger : ILogger
    {
        private static readonly SingletonFactory<DotNetDebugLogger> _factory = new SingletonFactory<DotNetDebugLogger>(() => new DotNetDebugLogger());
        public static ILogger Instance => _factory.GetInstance();

        /// <summary>
        /// Private, so the factory delegate is the only place an instance is created.
        /// </summary>
        private DotNetDebugLogger()
        {
        }
        
        public void Trace(string message)
        {
            Trace(message, null);
        }

        public void Trace(string message, Exception ex)
        {
            PrintMessage("Trace", message, ex);
        }

        public void Warning(string message)
        {
            Warning(message, null);
        }

        public void Warning(string message, Exception ex)
        {
            PrintMessage("Warning", message, ex);
        }

        public void Error(string message)
        {
            Error(message, null);
        }

        public void Error(string message, Exception ex)
        {
            PrintMessage("Error", message, ex);
        }

        public void IssueNotification(string message, string subject = null, Exception ex = null, LogLevel logLevel = LogLevel.Error)
        {
            LogUtils.LogIssueNotification(this, message, subject, ex, logLevel);
        }

        /// <summary>
        /// Produces text such as "[&lt;short date&gt; &lt;long time&gt;][Error] - msg - exception:
        /// System.InvalidOperationException: text". Only the exception's type and message are
        /// included, not its stack trace or inner exceptions.
        /// </summary>
        private void PrintMessage(string level, string message, Exception ex)
        {
            var date = DateTime.Now;

            var dateTimeString = $"{date.ToShortDateString()} {date.ToLongTimeString()}";

            var text = $"[{dateTimeString}][{level:10}] - {message}";

            if (ex != null)
            {
                text += $" - exception: {string.Format("{0}: {1}", ex.GetType(), ex.Message)}";
            }

            // Exceptions thrown by Debug.WriteLine are swallowed, so a logging call never throws
            // to its caller.
            try
            {
                Debug.WriteLine(text);
            }
            catch (Exception)
            {
            }
        }
    }
}
