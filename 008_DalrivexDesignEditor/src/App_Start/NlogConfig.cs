using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Dalrivex.DesignEditor
{
    /// <summary>
    /// Makes sure a logger writes, whatever NLog.config says.
    /// </summary>
    public static class NlogConfig
    {
        /// <summary>
        /// When the named logger has Info turned off (no NLog.config, or no rule for it), adds a
        /// rule that writes its Info and higher messages to App_Data/Logs/{date}.{name}.log.
        /// </summary>
        public static void ForceLogging(string loggerName)
        {
            if (LogManager.GetLogger(loggerName).IsInfoEnabled)
            {
                return;
            }

            var configuration = LogManager.Configuration ?? new LoggingConfiguration();
            var target = new FileTarget("force-" + loggerName)
            {
                FileName = Path.Combine("${basedir}", "App_Data", "Logs", "${shortdate}." + loggerName + ".log"),
                Layout = "${longdate} ${uppercase:${level}} ${logger} ${message} ${exception:format=tostring}"
            };
            configuration.AddTarget(target);
            configuration.AddRule(LogLevel.Info, LogLevel.Fatal, target, loggerName);
            LogManager.Configuration = configuration;
        }
    }
}
