/*
 * Adds NLog helpers that tag each event with the thread id and the calling class and method. Each
 * level wrapper returns early when its level is off, so LogExt walks the stack only for events
 * that will be written. The wrapper passes on the caller's member name, which CallerMemberName
 * fills in. LogExt builds a LogEventInfo and finds the caller's type on the stack unless a class
 * name is given. It stores the names as event properties for layouts to use.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class LoggerExtensionMethods
    {
        /// <summary>
        /// When methodName is omitted it is filled with the calling member; a non-empty className
        /// replaces the type found on the stack.
        /// </summary>
        public static void TraceExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsTraceEnabled) return;
            logger.LogExt(LogLevel.Trace, message, className, methodName);
        }

        public static void DebugExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsDebugEnabled) return;
            logger.LogExt(LogLevel.Debug, message, className, methodName);
        }

        public static void InfoExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsInfoEnabled) return;
            logger.LogExt(LogLevel.Info, message, className, methodName);
        }

        public static void WarnExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsWarnEnabled) return;
            logger.LogExt(LogLevel.Warn, message, className, methodName);
        }

        public static void ErrorExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsErrorEnabled) return;
            logger.LogExt(LogLevel.Error, message, className, methodName);
        }

        /// <summary>
        /// Same as the message-only ErrorExt, but it also attaches the exception to the event.
        /// </summary>
        public static void ErrorExt(this ILogger logger, Exception exception, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsErrorEnabled) return;
            logger.LogExt(LogLevel.Error, message, className, methodName, exception);
        }

        public static void FatalExt(this ILogger logger, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            if (!logger.IsFatalEnabled) return;
            logger.LogExt(LogLevel.Fatal, message, className, methodName);
        }

        /// <param name="className">This parameter overriddes automatic class navigation to the class from which to call the log extension method</param>
        public static void LogExt(this ILogger logger, LogLevel logLevel, string message, string className = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null, Exception exception = null)
        {
            var logEventInfo = new LogEventInfo(logLevel, "", message);
            logEventInfo.Exception = exception;
            logEventInfo.Properties["ThreadId"] = Thread.CurrentThread.ManagedThreadId;

            // Frame 0 is LogExt and frame 1 is the wrapper that called it, so frame 2 is the code
            // that called a wrapper such as InfoExt.
            var stackFrame = new StackTrace().GetFrame(2);
            var reflectedMethod = stackFrame.GetMethod();
            var declaringType = reflectedMethod.DeclaringType;
            // An explicit className wins. Otherwise the declaring type's full name is used, or
            // null when the method has no declaring type.
            logEventInfo.Properties["ClassName"] = !String.IsNullOrEmpty(className) ? className : (declaringType != null ? declaringType.FullName : null);
            logEventInfo.Properties["ShortClassName"] = !String.IsNullOrEmpty(className) ? GetShortClassName(className) : GetShortClassName(declaringType != null ? declaringType.FullName : null);
            // GetShortMethodName runs only when methodName is empty, as when a caller passes null
            // or an empty string explicitly.
            logEventInfo.Properties["MethodName"] = !String.IsNullOrEmpty(methodName) ? methodName : GetShortMethodName(reflectedMethod.Name);
            
            logger.Log(logEventInfo);
        }

        private static string GetShortClassName(string className)
        {
            // Nested types carry '+' in their full names, and everything from the first '+' is
            // cut: "A.B.Outer+<>c" becomes "A.B.Outer", so the namespace stays.
            if (string.IsNullOrEmpty(className) || !className.Contains("+")) return className;
            return className.Substring(0, className.IndexOf('+'));
        }

        private static string GetShortMethodName(string methodName)
        {
            // Names of lambdas and local functions put the enclosing method in angle brackets:
            // "<Run>b__5_0" yields "Run". A '<' with no word after it, as in "<>c", gives an empty
            // string.
            var lambdaRegex = new Regex("<(\\w+)>");
            if (string.IsNullOrEmpty(methodName) || !methodName.Contains("<")) return methodName;
            return lambdaRegex.Match(methodName).Groups[1].Value;
        }
    }
}
