using System;
using System.Runtime.Serialization;
using ImagingFramework;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Occurs when a rich text <see cref="GraphicsContainer"/> contains an unknown formatting tag.
    /// </summary>
    [Serializable]
    unsafe public class UnknownTagException : GMException {
         /// <summary>
        /// Initializes a new instance of the <see cref="UnknownTagException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object.</param>
        protected UnknownTagException(
            SerializationInfo info, StreamingContext context): base(info, context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownTagException"/> class with a specific message and inner Exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">The exception that is thrown in a <see langword="try" /> block. This exception is used as the <see cref="System.Exception.InnerException"/> property value.</param>
        public UnknownTagException(
            string message, System.Exception innerException): base(message, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownTagException"/> class with a specific message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public UnknownTagException(string message): base(message){
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownTagException"/> class.
        /// </summary>
        public UnknownTagException() : base(){
        }

        /// <summary>
        /// Creates this exception from a native ImagingFramework exception pointer. The internal
        /// access keeps this conversion inside the assembly, and the raw pointer is why the class
        /// is declared unsafe. Managed code uses the public message overloads, while the protected
        /// overload restores an instance during deserialization.
        /// </summary>
        internal UnknownTagException(ImagingFramework.Exception* exception)
            : base(exception) {}
    }
}
