/*
 * Event data holding one upload session Guid, set by the constructor and still writable
 * afterwards.
 */
using System;
namespace Dalrivex.ImageUploader
{
    internal class CacheCleanedEventArgs : EventArgs
    {
        public CacheCleanedEventArgs(Guid uploadSessionID)
        {
            UploadSessionID = uploadSessionID;
        }

        public Guid UploadSessionID { get; set; }
    }
}
