namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Web;

    /// <summary>
    /// The disk cache of upload sessions, kept by the uploader assembly's cache; the files of a
    /// cached package are handed out as this assembly's file wrappers.
    /// </summary>
    internal class UploadCache : IUploadCache
    {
        private readonly Dalrivex.ImageUploader.UploadCache _cache;

        public UploadCache(DirectoryInfo cacheRoot, bool disableSystemMutex)
        {
            _cache = new Dalrivex.ImageUploader.UploadCache(cacheRoot, disableSystemMutex);
        }

        public TimeSpan CacheAliveTimeout
        {
            get { return _cache.CacheAliveTimeout; }
            set { _cache.CacheAliveTimeout = value; }
        }

        public DirectoryInfo CacheRoot
        {
            get { return _cache.CacheRoot; }
        }

        public void Clean(string uploadSessionID)
        {
            _cache.Clean(uploadSessionID);
        }

        public bool IsPackageCached(string uploadSessionID, int packageIndex)
        {
            return _cache.IsPackageCached(uploadSessionID, packageIndex);
        }

        public NameValueCollection LoadFields(string uploadSessionID, int packageIndex)
        {
            return _cache.LoadFields(uploadSessionID, packageIndex);
        }

        public Dictionary<string, FileWrapper> LoadFiles(string uploadSessionID, int packageIndex)
        {
            string packageDirectory = Path.Combine(_cache.GetUploadSessionDirectory(uploadSessionID), packageIndex.ToString(CultureInfo.InvariantCulture));
            Dictionary<string, FileWrapper> files = new Dictionary<string, FileWrapper>();
            foreach (string name in _cache.LoadFiles(uploadSessionID, packageIndex).Keys)
                files.Add(name, new FileWrapper(new FileInfo(Path.Combine(packageDirectory, name))));
            return files;
        }

        public void SaveRequest(string uploadSessionID, int packageIndex, NameValueCollection fields, HttpFileCollection files)
        {
            _cache.SaveRequest(uploadSessionID, packageIndex, fields, files);
        }

        public bool IsPackageCompleted(string uploadSessionID, int packageIndex, int packageRequestCount, out int completedPackageCount)
        {
            return _cache.IsPackageCompleted(uploadSessionID, packageIndex, packageRequestCount, out completedPackageCount);
        }

        public void RemoveExpiredSessions()
        {
            _cache.RemoveExpiredSessions();
        }
    }
}
