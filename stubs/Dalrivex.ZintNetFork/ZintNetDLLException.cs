// Stand-in for the Dalrivex.ZintNetFork package (a fork of the ZintNet barcode library), which is not served: the library's error type.
using System;

namespace ZintNet
{
    /// <summary>
    /// Raised by the library; the cause, when there is one, is the inner exception.
    /// </summary>
    public class ZintNetDLLException : ApplicationException
    {
        public ZintNetDLLException(string message) : base(message)
        {
        }

        public ZintNetDLLException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
