/*
 * Wraps an error raised while serializing or deserializing a product theme configuration.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ProductThemeConfigSerializationException : Exception
    {
        public ProductThemeConfigSerializationException(string message, Exception error)
            :base(message, error)
        {
        }
    }
}
