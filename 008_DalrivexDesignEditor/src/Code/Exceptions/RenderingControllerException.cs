/*
 * Declares an exception type carrying a message and, optionally, the exception that caused it,
 * both handed unchanged to Exception.
 */
using System;

namespace Dalrivex.DesignEditor.Code.Exceptions
{
    public class RenderingControllerException : Exception
    {
        public RenderingControllerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure available to callers as InnerException.
        /// </summary>
        public RenderingControllerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
