/*
 * Logs trace, warning and error messages, each with or without an exception. IssueNotification
 * adds an optional subject and a LogLevel that defaults to Error.
 */
namespace Dalrivex.DesignAtoms.Services.Logger
{
    using System;

    public interface ILogger
    {
        void Trace(string message);

        void Trace(string message, Exception ex);

        void Warning(string message);

        void Warning(string message, Exception ex);

        void Error(string message);

        void Error(string message, Exception ex);

        void IssueNotification(string message, string subject = null, Exception ex = null, LogLevel logLevel = LogLevel.Error);
    }
}
