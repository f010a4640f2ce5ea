/*
 * An InvalidOperationException subtype for configuration problems, offering the usual message,
 * inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ConfigurationException : InvalidOperationException
    {
        public ConfigurationException()
        {
        }

        public ConfigurationException(string message) : base(message)
        {
        }

        public ConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The protected constructor lets the runtime rebuild the exception from serialized data.
        /// </summary>
        protected ConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
