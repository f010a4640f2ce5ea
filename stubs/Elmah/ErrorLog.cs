// Stand-in for the Elmah package, which is not served: where errors are logged.
using System;
using System.Collections;
using System.Configuration;
using System.Web;

namespace Elmah
{
    /// <summary>
    /// A store of errors. The default one is named by the &lt;elmah&gt;&lt;errorLog type="..." /&gt;
    /// section (handled by ErrorLogSectionHandler): its type is built with the section's attributes;
    /// without the section errors are kept in memory.
    /// </summary>
    public abstract class ErrorLog
    {
        private static readonly object _lock = new object();
        private static ErrorLog _default;

        public string ApplicationName { get; set; }

        /// <summary>
        /// Writes the error and returns the id it was stored under.
        /// </summary>
        public abstract string Log(Error error);

        public static ErrorLog GetDefault(HttpContext context)
        {
            lock (_lock)
            {
                if (_default == null)
                {
                    var config = ConfigurationManager.GetSection("elmah/errorLog") as IDictionary;
                    var typeName = config?["type"] as string;
                    _default = string.IsNullOrEmpty(typeName)
                        ? new MemoryErrorLog()
                        : (ErrorLog)Activator.CreateInstance(System.Type.GetType(typeName, true), config);
                }
                return _default;
            }
        }
    }

    /// <summary>
    /// Keeps the latest errors in memory.
    /// </summary>
    public class MemoryErrorLog : ErrorLog
    {
        private const int Size = 15;
        private readonly System.Collections.Generic.Queue<Error> _errors = new System.Collections.Generic.Queue<Error>();

        public override string Log(Error error)
        {
            lock (_errors)
            {
                _errors.Enqueue(error);
                while (_errors.Count > Size)
                {
                    _errors.Dequeue();
                }
            }
            return Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// Reads a section into a dictionary of its attributes.
    /// </summary>
    public class ErrorLogSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {
            var result = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (System.Xml.XmlAttribute attribute in section.Attributes)
            {
                result[attribute.Name] = attribute.Value;
            }
            return result;
        }
    }
}
