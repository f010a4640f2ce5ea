using System;
using System.Runtime.Serialization;
using ImagingFramework;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Occurs when unable to draw with a font fallback.
    /// </summary>
    [Serializable]
    unsafe public class FontFallbackException : GMException {
         /// <summary>
        /// Initializes a new instance of the <see cref="FontFallbackException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object.</param>
        protected FontFallbackException(
            SerializationInfo info, StreamingContext context): base(info, context) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontFallbackException"/> class with a specific message and inner Exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">The exception that is thrown in a <see langword="try" /> block. This exception is used as the <see cref="System.Exception.InnerException"/> property value.</param>
        public FontFallbackException(
            string message, System.Exception innerException): base(message, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontFallbackException"/> class with a specific message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public FontFallbackException(string message): base(message){
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontFallbackException"/> class.
        /// </summary>
        public FontFallbackException() : base(){
        }

        /// <summary>
        /// Wraps a native ImagingFramework exception in this managed type. Because the constructor
        /// is internal, only code in this assembly can make that conversion, and the pointer
        /// parameter is why the class is declared unsafe. The public constructors are for code that
        /// throws the error directly, and the protected one is for deserialization.
        /// </summary>
        internal FontFallbackException(ImagingFramework.Exception* exception)
            : base(exception) {}
    }
}
