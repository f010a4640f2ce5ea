/*
 * Bundles an upload session ID, try count, cache lifetime and cache root directory.
 */
using System;
using System.IO;

namespace Dalrivex.ImageUploaderFlash
{
    internal struct CacheData
    {
        public Guid UploadSessionID;
        public Int32 TryCount;
        public TimeSpan CacheAliveTimeout;
        public DirectoryInfo CacheRoot;
    }
}
