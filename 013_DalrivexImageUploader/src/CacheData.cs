/*
 * Bundles a session Guid, a try count, a cache alive timeout and a cache directory into one value.
 */
namespace Dalrivex.ImageUploader {
    using System;
    using System.IO;
    using System.Web;
    using System.Security.Permissions;

    #region Structures

    /// <summary>
    /// Copies of this struct duplicate its fields but still share the same CacheRoot DirectoryInfo
    /// object.
    /// </summary>
    internal struct CacheData {
        public Guid UploadSessionID;
        public int TryCount;
        public TimeSpan CacheAliveTimeout;
        public DirectoryInfo CacheRoot;
    }

    #endregion
}
