using System;
using System.Runtime.Serialization;
using ImagingFramework;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Occurs when attempted to set an invalid value for the style attribute.
    /// </summary>
    [Serializable]
    unsafe public class InvalidStyleValueException : GMException {
         /// <summary>
        /// Initializes a new instance of the <see cref="InvalidStyleValueException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object.</param>
        protected InvalidStyleValueException(
            SerializationInfo info, StreamingContext context): base(info, context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidStyleValueException"/> class with a specific message and inner Exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">The exception that is thrown in a <see langword="try" /> block. This exception is used as the <see cref="System.Exception.InnerException"/> property value.</param>
        public InvalidStyleValueException(
            string message, System.Exception innerException): base(message, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidStyleValueException"/> class with a specific message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public InvalidStyleValueException(string message): base(message){
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidStyleValueException"/> class.
        /// </summary>
        public InvalidStyleValueException() : base(){
        }

        /// <summary>
        /// Converts a native ImagingFramework exception into this managed error type. Only this
        /// assembly can call it, because it is internal. Taking a raw pointer needs an unsafe
        /// context, which is why the class is marked unsafe. The message-based constructors serve
        /// managed callers, and the protected overload rebuilds the exception from serialized data.
        /// </summary>
        internal InvalidStyleValueException(ImagingFramework.Exception* exception)
            : base(exception) {}
    }
}
