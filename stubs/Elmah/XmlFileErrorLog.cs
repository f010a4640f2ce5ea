// Stand-in for the Elmah package, which is not served: errors kept as XML files in a folder.
using System;
using System.Collections;
using System.IO;
using System.Web.Hosting;
using System.Xml;

namespace Elmah
{
    /// <summary>
    /// Writes each error to its own file, error-{time}-{id}.xml, in LogPath.
    /// </summary>
    public class XmlFileErrorLog : ErrorLog
    {
        public XmlFileErrorLog(IDictionary config)
            : this(config?["logPath"] as string)
        {
        }

        public XmlFileErrorLog(string logPath)
        {
            if (string.IsNullOrEmpty(logPath))
            {
                throw new ArgumentException("The log path is missing.", nameof(logPath));
            }
            if (logPath.StartsWith("~/", StringComparison.Ordinal))
            {
                logPath = HostingEnvironment.MapPath(logPath)
                          ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logPath.Substring(2));
            }
            LogPath = logPath;
        }

        public virtual string LogPath { get; }

        public override string Log(Error error)
        {
            Directory.CreateDirectory(LogPath);
            var id = Guid.NewGuid().ToString();
            var time = error.Time.ToUniversalTime();
            var fileName = Path.Combine(LogPath, $"error-{time:yyyy-MM-ddHHmmssZ}-{id}.xml");
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("error");
                writer.WriteAttributeString("errorId", id);
                writer.WriteAttributeString("application", error.ApplicationName ?? ApplicationName ?? string.Empty);
                writer.WriteAttributeString("host", error.HostName ?? string.Empty);
                writer.WriteAttributeString("type", error.Type ?? string.Empty);
                writer.WriteAttributeString("message", error.Message ?? string.Empty);
                writer.WriteAttributeString("source", error.Source ?? string.Empty);
                writer.WriteAttributeString("detail", error.Detail ?? string.Empty);
                writer.WriteAttributeString("user", error.User ?? string.Empty);
                writer.WriteAttributeString("time", time.ToString("o"));
                writer.WriteAttributeString("statusCode", error.StatusCode.ToString());
                writer.WriteEndElement();
            }
            return id;
        }
    }
}
