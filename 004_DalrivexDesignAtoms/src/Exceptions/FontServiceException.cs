/*
 * Exception for font service failures; the message-only constructor chains with a null inner
 * exception.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class FontServiceException: Exception
    {
        public FontServiceException(string message): this(message, null)
        {
        }

        public FontServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
