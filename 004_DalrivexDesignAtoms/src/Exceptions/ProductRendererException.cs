/*
 * A plain exception carrying only a message for product rendering failures.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ProductRendererException : System.Exception
    {
        public ProductRendererException(string message) : base(message)
        {
        }
    }
}
