using System;

namespace Dalrivex.DesignAtoms.Licensing
{
    /// <summary>
    /// Thrown when the licence does not allow the requested use.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }

        public LicenseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
