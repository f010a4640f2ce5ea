/*
 * Sends an issue notification to the logger method that matches the requested level. It uses the
 * one-argument overload when there is no exception and the message-plus-exception overload when
 * there is one. Levels other than Trace, Warning and Error throw NotImplementedException.
 */
using System;
using System.Text;

namespace Dalrivex.DesignAtoms.Services.Logger
{
    public static class LogUtils 
    {
        /// <summary>
        /// The default level is Error. A null exception selects the single-argument method;
        /// otherwise the exception is passed along with the message.
        /// </summary>
        public static void LogIssueNotification(ILogger logger, string message, string subject = null, Exception ex = null, LogLevel logLevel = LogLevel.Error)
        {
            StringBuilder builder = new StringBuilder();

            if (subject != null)
            {
                builder.AppendLine("Subject: " + subject);
            }

            if (ex == null)
            {
                var logMethod2 = ResolveSeverityLevelMethod(logger, logLevel);
                logMethod2(message);
                return;
            }

            var logMethod = ResolveSeverityExceptionLevelMethod(logger, logLevel);
            logMethod(message, ex);
        }

        /// <summary>
        /// Each method group is converted to the two-argument delegate, so the (string, Exception)
        /// overload is bound. Any LogLevel value outside the three cases throws.
        /// </summary>
        private static Action<string, Exception> ResolveSeverityExceptionLevelMethod(ILogger logger, LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                    return logger.Trace;

                case LogLevel.Warning:
                    return logger.Warning;

                case LogLevel.Error:
                    return logger.Error;

                default:
                    throw new NotImplementedException($"Unexpected log level {logLevel}");
            }
        }

        /// <summary>
        /// The same mapping as above, but the delegate's single string parameter binds the
        /// one-argument overloads.
        /// </summary>
        private static Action<string> ResolveSeverityLevelMethod(ILogger logger, LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                    return logger.Trace;

                case LogLevel.Warning:
                    return logger.Warning;

                case LogLevel.Error:
                    return logger.Error;

                default:
                    throw new NotImplementedException($"Unexpected log level {logLevel}");
            }
        }
    }
}
