/*
 * Handles an upload POST: it roots a cache in a temporary folder, creates an UploadSession over it
 * and runs it on the request, relaying the session's events with itself as sender. When AutoSave
 * is on, each uploaded file's converted files are written beneath DestinationFolder, kept inside
 * it by path checks and given numbered names on collision. A flag in HttpContext.Items lets only
 * the first call for a request do the processing. Event handlers must be attached before
 * ProcessRequest, since the session's events are wired according to the handlers present then.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;

namespace Dalrivex.ImageUploader
{
    public class UploadHandler : IHttpHandler
    {
        /// <summary>
        /// Default cache location, mapped to a physical path when TempDirectory is empty, with
        /// _uniqueDir appended as a subfolder.
        /// </summary>
        private const string _tempDirRelative = "~/App_Data/UploadCache/";
        private const string _uniqueDir = "uploader_c2215afa418f4cc2bc2c0f92746882f0";
        /// <summary>
        /// Key placed in HttpContext.Items once a request has been handed to a session.
        /// </summary>
        private const string _processedKey = "ProcessedByImageUploaderUploadHandler";
        internal const string SessionParamName = "ASPNETSESSID";
        internal const string AuthenticationParamName = "ASPNETAUTHID";

        /// <summary>
        /// Set per request in ProcessRequest and read by ResolveDestinationFolder to map a relative
        /// DestinationFolder.
        /// </summary>
        private HttpContext _context;

        public UploadHandler()
        {
            // Cached request data is kept for 15 minutes unless changed; the value is passed to
            // each new cache.
            CacheAliveTimeout = new TimeSpan(0, 15, 0);
        }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;

        /// <summary>
        /// False keeps ASP.NET from reusing an instance for another request, which matters because
        /// _context and the event wiring are per-request state.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public HttpContext Context
        {
            get { return _context; }
        }

        public TimeSpan CacheAliveTimeout { get; set; }
        public string TempDirectory { get; set; }
        public bool MediumTrustCompatibility { get; set; }
        public bool AutoSave { get; set; }
        public string DestinationFolder { get; set; }
        public bool EnableRequestValidation { get; set; }

        /// <summary>
        /// Example: an empty tempDirectory gives the mapped default path plus _uniqueDir, already
        /// rooted; a relative value such as "~/cache" goes through MapPath; a rooted path is used
        /// as it is.
        /// </summary>
        internal static DirectoryInfo GetCacheRoot(string tempDirectory, HttpContext context)
        {
            string dir = tempDirectory;
            if (String.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(context.Request.MapPath(_tempDirRelative), _uniqueDir);
            }

            if (!Path.IsPathRooted(dir))
            {
                dir = context.Request.MapPath(dir);
            }

            return new DirectoryInfo(dir);
        }

        public void ProcessRequest(HttpContext context)
        {
            // Requests that are not POST are ignored without error.
            if (context == null || context.Request == null || context.Request.HttpMethod != "POST")
            {
                return;
            }

            // A new cache and session are made on every call, so nothing carries over between
            // requests here.
            IUploadCache uc = new UploadCache(GetCacheRoot(TempDirectory, context), MediumTrustCompatibility);
            uc.CacheAliveTimeout = CacheAliveTimeout;
            UploadSession us = new UploadSession(uc);
            us.EnableRequestValidation = EnableRequestValidation;

            // The session gets a FileUploaded subscriber when AutoSave needs one, even with no
            // external handlers.
            if (AutoSave || FileUploaded != null)
            {
                us.FileUploaded += us_FileUploaded;
            }
            // UploadSession caches every package only when its AllFilesUploaded has subscribers,
            // so this subscription also decides whether single-request packages are cached.
            if (AllFilesUploaded != null)
            {
                us.AllFilesUploaded += us_AllFilesUploaded;
            }

            // A second call for the same HTTP request, for example from an UploadRequest control
            // and this handler, returns here before any processing.
            if (context.Items.Contains(_processedKey)) { return; }

            _context = context;

            try
            {
                // The flag is set before processing, so even a call that throws blocks later calls
                // for this request.
                context.Items.Add(_processedKey, true);
                us.ProcessRequest(context);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void us_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
        {
            EventHandler<AllFilesUploadedEventArgs> handler = AllFilesUploaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void us_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            EventHandler<FileUploadedEventArgs> handler = FileUploaded;
            if (AutoSave || handler != null)
            {
                // AutoSave runs before external handlers, so they see the files already on disk;
                // if saving throws, they are not called.
                if (AutoSave)
                {
                    DoAutoSave(e.UploadedFile);
                }
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Writes every converted file of one upload into DestinationFolder, or into the upload's
        /// RelativePath below it, creating folders as needed.
        /// </summary>
        private void DoAutoSave(UploadedFile uploadedFile)
        {
            DirectoryInfo destFolder = ResolveDestinationFolder();
            if (!destFolder.Exists)
            {
                destFolder.Create();
            }

            string subFolder;
            string path = uploadedFile.RelativePath;

            if (String.IsNullOrEmpty(path))
            {
                subFolder = destFolder.FullName;
            }
            else
            {
                // Leading separators are trimmed so the relative path is not treated as rooted;
                // GetPathInFolder then rejects any result outside the destination.
                string subPath = GetPathInFolder(destFolder.FullName, path.TrimStart('\\', '/'));
                subFolder = subPath.TrimEnd('\\', '/');
                if (!Directory.Exists(subFolder))
                {
                    Directory.CreateDirectory(subFolder);
                }
            }

            ConvertedFileCollection convs = uploadedFile.ConvertedFiles;

            string dest;
            string name;
            string ext;
            int count;
            foreach (ConvertedFile conv in convs)
            {
                name = conv.Name;
                // Converted file names pass the same containment check, so a name that climbs out
                // of the folder throws UploadException.
                dest = GetPathInFolder(subFolder, conv.Name);
                ext = Path.GetExtension(name);
                name = Path.GetFileNameWithoutExtension(name);
                // Numbering starts at 2: if "photo.jpg" exists, the next tries are "photo_2.jpg"
                // and then "photo_3.jpg", until a free name is found.
                count = 2;
                while (File.Exists(dest))
                {
                    dest = GetPathInFolder(subFolder, name + "_" + count.ToString(CultureInfo.InvariantCulture) + ext);
                    count++;
                }
                conv.SaveAs(dest);
            }
        }

        /// <summary>
        /// Returns the full path of relativePath under baseFolder, throwing UploadException unless
        /// it is the folder itself or lies beneath it. The comparison ignores case, and requiring
        /// root plus a separator stops siblings from matching. With root C:\dest, "..\destx\a"
        /// resolves to C:\destx\a, which starts with "C:\dest" but not "C:\dest\", so it is
        /// rejected. A rooted relativePath replaces baseFolder in Path.Combine and is checked the
        /// same way.
        /// </summary>
        private static string GetPathInFolder(string baseFolder, string relativePath)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/');
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            string trimmed = fullPath.TrimEnd('\\', '/');
            if (!String.Equals(trimmed, root, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new UploadException("Upload request is invalid.");
            }
            return fullPath;
        }

        /// <summary>
        /// Throws when DestinationFolder is empty; a relative value is mapped through the current
        /// request, which ProcessRequest stored in _context before the session could raise events.
        /// </summary>
        private DirectoryInfo ResolveDestinationFolder()
        {
            string dir = DestinationFolder;
            if (String.IsNullOrEmpty(dir))
            {
                throw new InvalidOperationException(Resources.Messages.DestinationFolderCanNotBeNull);
            }

            if (!Path.IsPathRooted(dir))
            {
                dir = _context.Request.MapPath(dir);
            }

            return new DirectoryInfo(dir);
        }
    }
}
