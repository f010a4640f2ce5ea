/*
 * Contract for a cache, rooted at a directory, that stores upload requests keyed by session ID and
 * package index. A package can be saved, checked for completion against its expected request
 * count, read back as fields and files, cleaned for one session, or swept of sessions older than
 * the alive timeout.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Web;

    internal interface IUploadCache
    {
        TimeSpan CacheAliveTimeout { get; set; }
        DirectoryInfo CacheRoot { get; }

        void Clean(string uploadSessionID);
        bool IsPackageCached(string uploadSessionID, int packageIndex);
        NameValueCollection LoadFields(string uploadSessionID, int packageIndex);
        Dictionary<string, FileWrapper> LoadFiles(string uploadSessionID, int packageIndex);
        void SaveRequest(string uploadSessionID, int packageIndex, NameValueCollection fields, HttpFileCollection files);
        bool IsPackageCompleted(string uploadSessionID, int packageIndex, int packageRequestCount, out int completedPackageCount);
        void RemoveExpiredSessions();
    }
}
