/*
 * Exception for an image that could not be uploaded or read, keeping the image name.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class InvalidImageException : Exception
    {
        public string ImageName { get; private set; }

        public InvalidImageException(Exception innerException, string imageName, string message)
            : base(message, innerException)
        {
            ImageName = imageName;
        }

        /// <summary>
        /// The message is built from innerException.Message, so innerException must not be null
        /// here.
        /// </summary>
        public InvalidImageException(Exception innerException, string imageName)
            : this(innerException, imageName, $"Unable to upload image {imageName}: {innerException.Message}") { }
    }
}
