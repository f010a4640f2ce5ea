/*
 * Forwards trace, warning and error messages to NLog under a logger named after the calling stack
 * frame. Errors are also reported to Application Insights. Each call captures a stack trace with
 * source information, so every log call pays the cost of walking the stack.
 */
using System;
using Microsoft.ApplicationInsights;

namespace Dalrivex.DesignEditor.Code.Logger
{
    public class NLogWrapper
    {
        private TelemetryClient _appInsightsTelemetryClient;

        public NLogWrapper()
        {
            // Each wrapper instance creates its own telemetry client.
            _appInsightsTelemetryClient = new TelemetryClient();
        }

        public virtual void Trace(string message)
        {
            GetLogger(new System.Diagnostics.StackTrace(true)).Trace(message);
        }

        public virtual void Trace(string message, Exception ex)
        {
            GetLogger(new System.Diagnostics.StackTrace(true)).TraceException(message, ex);
        }

        public virtual void Warning(string message)
        {
            GetLogger(new System.Diagnostics.StackTrace(true)).Warn(message);
        }

        public virtual void Warning(string message, Exception ex)
        {
            GetLogger(new System.Diagnostics.StackTrace(true)).WarnException(message, ex);
        }

        public virtual void Error(string message)
        {
            // Only the message text is sent to telemetry.
            _appInsightsTelemetryClient.TrackException(new ErrorException(message));
            GetLogger(new System.Diagnostics.StackTrace(true)).Error(message);
        }

        public virtual void Error(string message, Exception ex)
        {
            // The passed exception goes to NLog only. Telemetry receives a new exception built
            // from the message alone.
            _appInsightsTelemetryClient.TrackException(new ErrorException(message));
            GetLogger(new System.Diagnostics.StackTrace(true)).ErrorException(message, ex);
        }

        private static NLog.Logger GetLogger(System.Diagnostics.StackTrace stack)
        {
            // Frame 0 is the logging method; frames inside this logger or a derived logger are skipped
            // to reach its caller. That frame's text, including
            // its source position when available, becomes the logger name.
            var frame = 1;
            // A frame without a method or declaring type stops the loop, because IsAssignableFrom
            // returns false for null.
            while (frame < stack.FrameCount && typeof(NLogWrapper).IsAssignableFrom(stack.GetFrame(frame).GetMethod()?.DeclaringType))
                frame++;
            // If every frame belongs to the logger classes, the logger is named after this class
            // instead.
            var result = frame >= stack.FrameCount 
                ? NLog.LogManager.GetCurrentClassLogger() 
                : NLog.LogManager.GetLogger(stack.GetFrame(frame).ToString());

            return result;
        }
    }

    public class ErrorException : Exception
    {
        public ErrorException(string message) : base(message) { }
    }
}
