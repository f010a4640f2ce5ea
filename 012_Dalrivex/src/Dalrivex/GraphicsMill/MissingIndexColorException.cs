/*
 * Declares a GMException subtype for a missing index color. It has the usual message,
 * inner-exception and serialization constructors, plus one that wraps a native ImagingFramework
 * exception.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class MissingIndexColorException : GMException
    {
        protected MissingIndexColorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MissingIndexColorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public MissingIndexColorException(string message) : base(message)
        {
        }

        public MissingIndexColorException()
        {
        }

        /// <summary>
        /// Native errors arrive as pointers, and the base class converts them. The caller needs an
        /// unsafe context.
        /// </summary>
        internal unsafe MissingIndexColorException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }
}
