/*
 * Declares a GraphicsMill out-of-memory exception derived from GMException. Inside the
 * Dalrivex.GraphicsMill namespace, the unqualified name OutOfMemoryException binds to this class
 * rather than to System.OutOfMemoryException, because namespace members take precedence over using
 * directives.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class OutOfMemoryException : GMException
    {
        protected OutOfMemoryException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OutOfMemoryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public OutOfMemoryException(string message) : base(message)
        {
        }

        public OutOfMemoryException() : base("Some unexpected error has occurred. If you see this message, please contact info@imaging-vendor.example.")
        {
        }
    }
}
