/*
 * Exception for surface binding failures, with an optional inner cause next to the message.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class SurfaceBindingException : Exception
    {
        public SurfaceBindingException(string message) : base(message)
        {
        }

        public SurfaceBindingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
