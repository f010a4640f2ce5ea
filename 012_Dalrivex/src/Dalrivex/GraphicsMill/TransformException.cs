/*
 * Declares a GMException subtype for transform failures. Its parameterless constructor supplies a
 * fixed default message, and the internal constructor wraps a native ImagingFramework exception
 * pointer.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class TransformException : GMException
    {
        protected TransformException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public TransformException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public TransformException(string message) : base(message)
        {
        }

        public TransformException() : base("Exception in the IPP library")
        {
        }

        /// <summary>
        /// Needs an unsafe context. The pointer is handed to GMException unchanged.
        /// </summary>
        internal unsafe TransformException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }
}
