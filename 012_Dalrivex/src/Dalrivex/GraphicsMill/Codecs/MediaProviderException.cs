/*
 * Declares the codec exceptions: MediaProviderException derives from GMException, and four
 * subclasses cover unsupported formats, corrupted media, too many frames for a format and JPEG
 * marker processing. Each constructor only forwards to its base, so catching
 * MediaProviderException catches all of them. Every class except JpegMarkerException can also be
 * built from a native ImagingFramework exception pointer.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    using Dalrivex.GraphicsMill;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class MediaProviderException : GMException
    {
        /// <summary>
        /// Serialization constructor. The subclasses chain through it, so base state round-trips
        /// without extra fields.
        /// </summary>
        protected MediaProviderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MediaProviderException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public MediaProviderException(string message) : base(message)
        {
        }

        /// <summary>
        /// No default text is given here, so the message comes from GMException's parameterless
        /// constructor. The subclasses below pass fixed strings instead.
        /// </summary>
        public MediaProviderException()
        {
        }

        /// <summary>
        /// Turns a native ImagingFramework error into this type. The pointer goes to GMException
        /// unchanged, so the caller needs an unsafe context.
        /// </summary>
        internal unsafe MediaProviderException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class MediaUnsupportedException : MediaProviderException
    {
        protected MediaUnsupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MediaUnsupportedException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public MediaUnsupportedException(string message) : base(message)
        {
        }

        /// <summary>
        /// This fixed default message is used only by the parameterless form. The (message)
        /// overload replaces it entirely rather than appending to it.
        /// </summary>
        public MediaUnsupportedException() : base("The media format is not supported.")
        {
        }

        internal unsafe MediaUnsupportedException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class MediaCorruptedException : MediaProviderException
    {
        protected MediaCorruptedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MediaCorruptedException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public MediaCorruptedException(string message) : base(message)
        {
        }

        public MediaCorruptedException() : base("The media is corrupted.")
        {
        }

        internal unsafe MediaCorruptedException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class MultiFrameException : MediaProviderException
    {
        protected MultiFrameException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MultiFrameException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public MultiFrameException(string message) : base(message)
        {
        }

        /// <summary>
        /// Default text for a save that supplies more frames than the target media format accepts.
        /// </summary>
        public MultiFrameException() : base("Too many frames try to be saved to media format.")
        {
        }

        internal unsafe MultiFrameException(ImagingFramework.Exception* exception) : base(exception)
        {
        }
    }

    [Serializable]
    public class JpegMarkerException : MediaProviderException
    {
        protected JpegMarkerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public JpegMarkerException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public JpegMarkerException(string message) : base(message)
        {
        }

        /// <summary>
        /// This class has no native-pointer constructor, so instances are built only from messages
        /// and inner exceptions.
        /// </summary>
        public JpegMarkerException() : base("An error has occurred during processing JPEG marker.")
        {
        }
    }
}
