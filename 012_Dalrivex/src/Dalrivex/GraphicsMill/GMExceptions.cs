/*
 * Defines the library's exception hierarchy rooted at GMException, together with the static bridge
 * that turns native engine exception pointers into managed exceptions. Native pointers either
 * reach CreateErrorString and the internal pointer constructor, which copy message and source text
 * out of native memory, or go to Kernel's factory methods through the public
 * Get...ManagedException methods. Derived types add fixed default messages. Two of them treat a
 * single string argument as an object name formatted into the message rather than as the message
 * itself.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// The public constructors pass straight through to Exception; only the native-pointer
    /// constructor fills InnerSource.
    /// </summary>
    [Serializable]
    public class GMException : Exception
    {
        /// <summary>
        /// Excluded from serialization, so InnerSource is null on a deserialized copy as well as on
        /// any instance built from managed arguments.
        /// </summary>
        [NonSerialized]
        private string _innerSource;

        /// <summary>
        /// Returns an empty string for a null exception pointer or a null message pointer;
        /// otherwise it copies the native text into a new managed string.
        /// </summary>
        internal unsafe static string CreateErrorString(ImagingFramework.Exception* exception)
        {
            string result = "";
            if (exception != null)
            {
                char* ptr = NativeMethods.GetExceptionMessage(exception);
                if (ptr != null)
                {
                    IntPtr ptr2 = new IntPtr((void*)ptr);
                    result = Marshal.PtrToStringAuto(ptr2);
                }
            }
            return result;
        }

        public static void ThrowManagedException(IntPtr unmanagedException)
        {
            // Never returns normally. A zero pointer throws ArgumentNullException from
            // GetManagedException; any other pointer throws whatever exception Kernel builds.
            throw GetManagedException(unmanagedException);
        }

        public unsafe static Exception GetManagedException(IntPtr unmanagedException)
        {
            // A zero IntPtr is rejected here rather than passed on to the Kernel factory.
            if (unmanagedException.ToPointer() == null)
            {
                throw new ArgumentNullException("unmanagedException");
            }
            return Kernel.CreateManagedException((ImagingFramework.Exception*)unmanagedException.ToPointer());
        }

        /// <summary>
        /// Same guard as GetManagedException; only the native pointer type and the Kernel factory
        /// differ, and GetLicenseManagedException follows the same pattern.
        /// </summary>
        public unsafe static Exception GetTextWhizzManagedException(IntPtr unmanagedException)
        {
            if (unmanagedException.ToPointer() == null)
            {
                throw new ArgumentNullException("unmanagedException");
            }
            return Kernel.CreateTextWhizzManagedException((TextWhizz.Exception*)unmanagedException.ToPointer());
        }

        public unsafe static Exception GetLicenseManagedException(IntPtr unmanagedException)
        {
            if (unmanagedException.ToPointer() == null)
            {
                throw new ArgumentNullException("unmanagedException");
            }
            return Kernel.CreateLicenseManagedException((LicenseFramework.LicenseException*)unmanagedException.ToPointer());
        }

        protected GMException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public GMException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public GMException(string message)
            : base(message)
        {
        }

        public GMException()
        {
        }

        /// <summary>
        /// The message comes from CreateErrorString, which tolerates null. The source lookup in the
        /// body has no null test, so callers must pass a non-null pointer.
        /// </summary>
        internal unsafe GMException(ImagingFramework.Exception* exception)
            : base(GMException.CreateErrorString(exception))
        {
            // The source text is copied immediately, so the managed exception does not depend on
            // the native object staying alive.
            IntPtr ptr = new IntPtr((void*)NativeMethods.GetNativeStringData(NativeMethods.GetExceptionSource(exception)));
            this._innerSource = Marshal.PtrToStringAuto(ptr);
            GC.KeepAlive(this);
        }

        public string InnerSource
        {
            get
            {
                return this._innerSource;
            }
        }
    }

    [Serializable]
    public class TrialPeriodTimeException : GMException
    {
        protected TrialPeriodTimeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public TrialPeriodTimeException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public TrialPeriodTimeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Unlike the base default constructor, this one supplies a fixed expiry message.
        /// </summary>
        public TrialPeriodTimeException()
            : base("Evaluation time period has expired. Please, purchase full version of the product.")
        {
        }
    }

    [Serializable]
    public class UnsupportedPixelFormatException : GMException
    {
        protected UnsupportedPixelFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public UnsupportedPixelFormatException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public UnsupportedPixelFormatException(string message)
            : base(message)
        {
        }

        public UnsupportedPixelFormatException()
            : base("The pixel format is not supported.")
        {
        }

        internal unsafe UnsupportedPixelFormatException(ImagingFramework.Exception* exception)
            : base(exception)
        {
        }
    }

    [Serializable]
    public class ObjectClosedException : GMException
    {
        protected ObjectClosedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ObjectClosedException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The argument is an object name, not a message: passing "Reader" produces the message
        /// Object "Reader" has not been opened.
        /// </summary>
        public ObjectClosedException(string name)
            : base(string.Format("Object \"{0}\" has not been opened.", name))
        {
            GC.KeepAlive(this);
        }

        public ObjectClosedException()
            : base("Object is not opened.")
        {
        }
    }

    [Serializable]
    public class ObjectEmptyException : GMException
    {
        protected ObjectEmptyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ObjectEmptyException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public ObjectEmptyException(string message)
            : base(message)
        {
        }

        public ObjectEmptyException()
            : base("Object is empty.")
        {
        }

        internal unsafe ObjectEmptyException(ImagingFramework.Exception* exception)
            : base(exception)
        {
        }
    }

    /// <summary>
    /// Has no single-string or native-pointer constructor, so a custom message needs the
    /// two-argument form, with null allowed as the inner exception.
    /// </summary>
    [Serializable]
    public class BitmapEmptyException : ObjectEmptyException
    {
        protected BitmapEmptyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public BitmapEmptyException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public BitmapEmptyException()
            : base("Bitmap object has not been filled up with data.")
        {
        }
    }
    [Serializable]
    public class ColorPaletteEmptyException : ObjectEmptyException
    {
        protected ColorPaletteEmptyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ColorPaletteEmptyException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// As in ObjectClosedException, the string is a name formatted into the message, so "Main"
        /// yields Color palette "Main" has not been filled up with data.
        /// </summary>
        public ColorPaletteEmptyException(string name)
            : base(string.Format("Color palette \"{0}\" has not been filled up with data.", name))
        {
            GC.KeepAlive(this);
        }

        public ColorPaletteEmptyException()
            : base("Color palette object has not been filled up with data.")
        {
        }


        internal unsafe ColorPaletteEmptyException(ImagingFramework.Exception* exception)
            : base(exception)
        {
        }
    }
}

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Thrown when a pipeline source or a writer cannot be used: it is closed, has no decoder, or
    /// holds no raster data.
    /// </summary>
    [Serializable]
    public class InvalidSourceException : GMException
    {
        protected InvalidSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidSourceException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public InvalidSourceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Leaves the message to Exception's default text.
        /// </summary>
        public InvalidSourceException()
        {
        }
    }
}
