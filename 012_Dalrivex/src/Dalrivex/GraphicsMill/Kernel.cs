using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>Turns the exception blocks the engine raises into the library's managed exceptions.</summary>
    internal static unsafe class Kernel
    {
        public static Exception CreateManagedException(ImagingFramework.Exception* exception)
        {
            return new GMException(GMException.CreateErrorString(exception));
        }

        public static Exception CreateTextWhizzManagedException(TextWhizz.Exception* exception)
        {
            return new GMException(GMException.CreateErrorString((ImagingFramework.Exception*)exception));
        }

        public static Exception CreateLicenseManagedException(LicenseFramework.LicenseException* exception)
        {
            return new GMException(GMException.CreateErrorString((ImagingFramework.Exception*)exception));
        }
    }
}
