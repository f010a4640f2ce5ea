using System;
using Dalrivex.DesignAtoms.Exceptions;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    /// <summary>
    /// Builds the exceptions thrown while loading images into the file cache, with their messages.
    /// </summary>
    public static class ExceptionFactory
    {
        public static ArgumentOutOfRangeException ArgumentOutOfRangeException(string paramName)
        {
            return new ArgumentOutOfRangeException(paramName);
        }

        public static ExternalImageNotFoundException CanNotDownloadImage(string url, Exception innerException)
        {
            return new ExternalImageNotFoundException(null, url, $"Cannot download image from '{url}'.", innerException);
        }

        public static InvalidOperationException DownloadDeny()
        {
            return new InvalidOperationException("Downloading images from remote urls is not allowed by the configuration (AllowDownloadImageToCache).");
        }

        public static ArgumentException SourceFormat(Exception innerException)
        {
            return new ArgumentException("The image source url has an invalid format.", innerException);
        }
    }
}
