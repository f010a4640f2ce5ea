/*
 * Wraps an inner error from the product builder with a message.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class VdpProductBuilderException : Exception
    {
        public VdpProductBuilderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
