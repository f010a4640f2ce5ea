/*
 * Declares a catch-all GMException subtype for unexpected failures. Its message, inner-exception,
 * serialization and native-pointer constructors all forward to the base.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class UnexpectedException : GMException
    {
        protected UnexpectedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public UnexpectedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public UnexpectedException(string message) : base(message)
        {
        }

        /// <summary>
        /// The parameterless form gives a fixed generic message. To add context, pass your own text
        /// through the (message) overload.
        /// </summary>
        public UnexpectedException() : base("Some unexpected error has occurred. If you see this message, please contact info@imaging-vendor.example.")
        {
        }

        internal unsafe UnexpectedException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }
}
