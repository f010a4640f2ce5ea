/*
 * Declares a GMException subtype for Win32 API errors. It is a separate type from
 * System.ComponentModel.Win32Exception and has no error-code property of its own, only the
 * forwarded message and inner exception.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class Win32Exception : GMException
    {
        protected Win32Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public Win32Exception(string message, Exception innerException) : base(message, innerException)
        {
        }

        public Win32Exception(string message) : base(message)
        {
        }

        public Win32Exception() : base("Win32 API error has occurred.")
        {
        }

        /// <summary>
        /// Wraps a native ImagingFramework error pointer through the base class.
        /// </summary>
        internal unsafe Win32Exception(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }
}
