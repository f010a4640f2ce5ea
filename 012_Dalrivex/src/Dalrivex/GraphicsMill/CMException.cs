/*
 * Defines the color-management exceptions: CMException derives from GMException, and three
 * subclasses cover failure to open a profile, failure during a color conversion and a profile
 * whose color space does not fit, so callers can catch the base type or a specific kind. Every
 * constructor only forwards to its base, so message and inner-exception storage stay in
 * GMException. The internal pointer constructors turn native ImagingFramework errors into these
 * managed types.
 */
namespace Dalrivex.GraphicsMill
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class CMException : GMException
    {
        /// <summary>
        /// Deserialization constructor that [Serializable] exceptions need. This class adds no
        /// fields, so restoring the base state is enough.
        /// </summary>
        protected CMException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public CMException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public CMException(string message) : base(message)
        {
        }

        public CMException() : base("An error has occurred while using color management.")
        {
        }

        /// <summary>
        /// Wraps a native ImagingFramework error by passing the pointer unchanged to GMException.
        /// Callers must be in an unsafe context.
        /// </summary>
        internal unsafe CMException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class CMOpenProfileException : CMException
    {
        protected CMOpenProfileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public CMOpenProfileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The string is a profile name, not a message. "sRGB.icc" gives: Unable to open profile
        /// "sRGB.icc". A null name gives empty quotes. To supply your own text, use the (message,
        /// innerException) overload.
        /// </summary>
        public CMOpenProfileException(string profileName) : base(string.Format("Unable to open profile \"{0}\".", profileName))
        {
            GC.KeepAlive(this);
        }

        public CMOpenProfileException() : base("Unable to open color profile you specified.")
        {
        }

        internal unsafe CMOpenProfileException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class CMTransformException : CMException
    {
        protected CMTransformException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public CMTransformException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public CMTransformException(string message) : base(message)
        {
        }

        public CMTransformException() : base("An error has occurred during conversion with color management.")
        {
        }

        internal unsafe CMTransformException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class CMInappropriateProfileException : CMException
    {
        protected CMInappropriateProfileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public CMInappropriateProfileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This overload also takes a profile name rather than a message and formats it into the
        /// color-space text in the same way.
        /// </summary>
        public CMInappropriateProfileException(string profileName) : base(string.Format("The color space of \"{0}\" profile is not appropriate.", profileName))
        {
            GC.KeepAlive(this);
        }

        public CMInappropriateProfileException() : base("Unable to open color profile you specified.")
        {
        }

        internal unsafe CMInappropriateProfileException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }
}
