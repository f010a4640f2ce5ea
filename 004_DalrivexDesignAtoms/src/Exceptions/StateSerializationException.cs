/*
 * Wraps an inner error raised during state serialization, with a message.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class StateSerializationException : Exception
    {
        public StateSerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
