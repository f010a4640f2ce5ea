using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Files the objects keep on the server: a private part (source images, profiles) and a
    /// public part the browser loads by URL.
    /// </summary>
    public interface IFileCache
    {
        string GetAbsolutePrivateCachePath(string fileName);

        string GetPrivateTempFileName(string extension);

        string GetAbsolutePublicCachePath(string fileName);

        string GetPublicTempFileName(string extension);

        string GetRelativePublicCachePath(string fileName);
    }

    /// <summary>
    /// File cache in the folder Config.FileCacheFolder names, with "private" and "public"
    /// subfolders.
    /// </summary>
    public class FileCache : IFileCache
    {
        private static readonly object _lock = new object();
        private static FileCache _instance;

        private readonly string _privateFolder;
        private readonly string _publicFolder;
        private readonly string _publicVirtualFolder;

        private FileCache(string folder)
        {
            string physicalFolder;
            if (folder.StartsWith("~", StringComparison.Ordinal) && HostingEnvironment.IsHosted)
            {
                physicalFolder = HostingEnvironment.MapPath(folder);
                _publicVirtualFolder = VirtualPathUtility.ToAbsolute(folder.TrimEnd('/') + "/public/");
            }
            else if (folder.StartsWith("~", StringComparison.Ordinal))
            {
                physicalFolder = Path.Combine(Path.GetTempPath(), "Dalrivex.VObjectsCache");
            }
            else
            {
                physicalFolder = folder;
            }

            _privateFolder = Path.Combine(physicalFolder, "private");
            _publicFolder = Path.Combine(physicalFolder, "public");
            Directory.CreateDirectory(_privateFolder);
            Directory.CreateDirectory(_publicFolder);
        }

        public static IFileCache GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null)
                    _instance = new FileCache(Config.FileCacheFolder);
                return _instance;
            }
        }

        public string GetAbsolutePrivateCachePath(string fileName)
        {
            return Path.Combine(_privateFolder, Path.GetFileName(fileName));
        }

        public string GetPrivateTempFileName(string extension)
        {
            return Guid.NewGuid().ToString("N") + extension;
        }

        public string GetAbsolutePublicCachePath(string fileName)
        {
            return Path.Combine(_publicFolder, Path.GetFileName(fileName));
        }

        public string GetPublicTempFileName(string extension)
        {
            return Guid.NewGuid().ToString("N") + extension;
        }

        /// <summary>
        /// The URL path of a public file under a web host; outside one, its absolute file path.
        /// </summary>
        public string GetRelativePublicCachePath(string fileName)
        {
            if (_publicVirtualFolder == null)
                return GetAbsolutePublicCachePath(fileName);

            return _publicVirtualFolder + Path.GetFileName(fileName);
        }
    }
}
