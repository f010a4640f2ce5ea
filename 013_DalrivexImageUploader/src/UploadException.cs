/*
 * Exception type for upload failures that carries only a message.
 */
using System;

namespace Dalrivex.ImageUploader
{
    public class UploadException : Exception
    {
        public UploadException(string message) : base(message) { }
    }
}
