using System;
using System.Runtime.Serialization;
using ImagingFramework;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Occurs when an unknown style name is passed to the <see cref="StyleAttributes.SetAttribute(int, string)"/>
    /// and <see cref="StyleAttributes.GetStringValue"/> methods.
    /// </summary>
    [Serializable]
    unsafe public class UnknownStyleNameException : GMException {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownStyleNameException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object.</param>
        protected UnknownStyleNameException (
            SerializationInfo info, StreamingContext context): base(info, context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownStyleNameException"/> class with a specific message and inner Exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">The exception that is thrown in a <see langword="try" /> block. This exception is used as the <see cref="System.Exception.InnerException"/> property value.</param>
        public UnknownStyleNameException(
            string message, System.Exception innerException): base(message, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownStyleNameException"/> class with a specific message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public UnknownStyleNameException(string message): base(message){
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownStyleNameException"/> class.
        /// </summary>
        public UnknownStyleNameException() : base(){
        }

        /// <summary>
        /// Builds the managed error from a native ImagingFramework exception pointer. Since the
        /// constructor is internal, code outside this assembly cannot raise the error from a native
        /// pointer. The pointer parameter needs an unsafe context, hence the unsafe class
        /// declaration. Public overloads take a message and an optional inner exception, and the
        /// protected overload supports deserialization.
        /// </summary>
        internal UnknownStyleNameException(ImagingFramework.Exception* exception)
            : base(exception) {}
    }
}
