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

namespace Dalrivex.ZintNetFork
{
    /// <summary>
    /// Raised (wrapped in <see cref="ZintNet.ZintNetDLLException"/>) for a symbology whose encoder
    /// this build does not contain.
    /// </summary>
    public class SymbologyNotSupportedException : NotSupportedException
    {
        public SymbologyNotSupportedException(ZintNet.Symbology symbology)
            : base($"The {symbology} symbology encoder is not available in this build of the barcode library.")
        {
            Symbology = symbology;
        }

        public ZintNet.Symbology Symbology { get; }
    }
}
