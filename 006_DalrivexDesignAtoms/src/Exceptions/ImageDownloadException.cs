/*
 * ApplicationException that also records a Url. The two-argument constructor chains to the
 * three-argument one with a null inner exception.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ImageDownloadException : ApplicationException
    {
        public string Url { get; set; }

        public ImageDownloadException(string message, string url) : this(message, url, null)
        {
        }

        public ImageDownloadException(string message, string url, Exception innerException) : base(message, innerException)
        {
            Url = url;
        }
    }
}
