/*
 * ASP.NET handler that receives POSTed upload requests and builds a fresh cache and UploadSession
 * for each one. It relays the session's events to its own subscribers with itself as sender. When
 * AutoSave is on, it saves every converted file into DestinationFolder before calling FileUploaded
 * subscribers. A marker in HttpContext.Items stops a second handler instance from processing the
 * same request.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime;
    using System.Web;

    using Resources;

    public class UploadHandler : IHttpHandler
    {
        /// <summary>
        /// Virtual default cache directory. GetCacheRoot maps it to a physical path and appends
        /// _uniqueDir when TempDirectory is empty.
        /// </summary>
        private const string _tempDirRelative = "~/App_Data/UploadCache/";
        private const string _uniqueDir = "uploader_c2215afa418f4cc2bc2c0f92746882f0";
        /// <summary>
        /// Key placed in HttpContext.Items when processing starts. A later ProcessRequest call on
        /// the same HTTP request finds it and returns without running the session.
        /// </summary>
        private const string _processedKey = "ProcessedByImageUploaderUploadHandler";

        /// <summary>
        /// Saved by ProcessRequest only after every early return, so ResolveDestinationFolder can
        /// map relative paths. It stays null on instances that never reached that point.
        /// </summary>
        private HttpContext _context;

        /// <summary>
        /// The current request goes through FileFilterStream.PreprocessRequest at construction
        /// time, before any ProcessRequest call. With no current request, that step is skipped.
        /// </summary>
        public UploadHandler()
        {
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                FileFilterStream.PreprocessRequest(HttpContext.Current.Request);
            }

            CacheAliveTimeout = new TimeSpan(0, 15, 0); // 15 min
        }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;

        /// <summary>
        /// False, so ASP.NET does not reuse an instance across requests. This matters because
        /// _context holds per-request state.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Returns cache root directory depends on aspx project settings
        /// </summary>
        internal static DirectoryInfo GetCacheRoot(string tempDirectory, HttpContext context)
        {
            string tempDir = tempDirectory;
            // An empty TempDirectory falls back to a subfolder under ~/App_Data/UploadCache/,
            // already mapped to a physical path.
            if (string.IsNullOrEmpty(tempDir))
            {
                tempDir = Path.Combine(context.Request.MapPath(_tempDirRelative), _uniqueDir);
            }

            // A relative or virtual setting such as "~/Temp" is mapped through MapPath. A rooted
            // physical path is used as given.
            if (!Path.IsPathRooted(tempDir))
            {
                tempDir = context.Request.MapPath(tempDir);
            }

            return new DirectoryInfo(tempDir);
        }

        public void ProcessRequest(HttpContext context)
        {
            // Anything other than a POST is ignored silently, which lets ordinary page GETs pass
            // through.
            if (context == null || context.Request == null || context.Request.HttpMethod != "POST")
            {
                return;
            }

            // The cache is rebuilt on every request from the current TempDirectory and
            // MediumTrustCompatibility values, and this handler's timeout is copied into it.
            IUploadCache cache = new UploadCache(GetCacheRoot(TempDirectory, context), MediumTrustCompatibility);
            cache.CacheAliveTimeout = CacheAliveTimeout;

            UploadSession us = new UploadSession(cache);
            // The session's FileUploaded is wired whenever AutoSave is on, even with no
            // subscribers, because DoAutoSave runs from that callback.
            if (AutoSave || FileUploaded != null)
            {
                us.FileUploaded += us_FileUploaded;
            }

            if (AllFilesUploaded != null)
            {
                us.AllFilesUploaded += us_AllFilesUploaded;
            }

            if (context.Items.Contains(_processedKey))
            {
                //this request is already processed by this upload handler - skipping
                return;
            }

            _context = context;

            try
            {
                // The marker is added before the session runs, so a nested or repeated call on the
                // same request is skipped even while this one is still in progress.
                context.Items.Add(_processedKey, true);
                us.ProcessRequest(context);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Re-raises the session's event with this handler as sender. The handler field is copied
        /// first, so the null check and the call use the same delegate.
        /// </summary>
        private void us_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
        {
            EventHandler<AllFilesUploadedEventArgs> handler = AllFilesUploaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Saving comes before the subscribers are called, so a FileUploaded subscriber can rely on
        /// the converted files already being written to the destination folder.
        /// </summary>
        private void us_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            EventHandler<FileUploadedEventArgs> handler = FileUploaded;
            if (AutoSave || handler != null)
            {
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
        /// Resolves and creates the destination folder, then writes each converted file of the
        /// uploaded file under a name that does not collide with an existing file.
        /// </summary>
        private void DoAutoSave(UploadedFile uploadedFile)
        {
            DirectoryInfo destinationFolder = ResolveDestinationFolder();
            if (!destinationFolder.Exists)
            {
                destinationFolder.Create();
            }

            string folderPath;
            string folder = null;
            // With an empty folder, files go straight into the destination folder. Otherwise the
            // subfolder has its leading separators trimmed so that Path.Combine does not treat it
            // as rooted, and it is created if missing.
            if (string.IsNullOrEmpty(folder))
            {
                folderPath = destinationFolder.FullName;
            }
            else
            {
                string tmp = Path.Combine(destinationFolder.FullName, folder.TrimStart('\\', '/'));
                folderPath = tmp.TrimEnd('\\', '/');
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
            }

            string destinationFileName;
            string name;
            string ext;
            int counter;
            ConvertedFileCollection convertedFiles = uploadedFile.ConvertedFiles;
            foreach (ConvertedFile file in convertedFiles)
            {
                // GetFileName drops any directory part of the converted file's name, so every file
                // lands directly in folderPath.
                name = Path.GetFileName(file.Name);
                destinationFileName = Path.Combine(folderPath, name);
                ext = Path.GetExtension(name);
                name = Path.GetFileNameWithoutExtension(name);
                // Numbering starts at 2. If photo.jpg exists the next try is photo_2.jpg, then
                // photo_3.jpg, until a free name is found.
                counter = 2;
                //get unique filename
                while (File.Exists(destinationFileName))
                {
                    destinationFileName = Path.Combine(folderPath, name + "_" + counter.ToString(CultureInfo.InvariantCulture) + ext);
                    ++counter;
                }

                file.SaveAs(destinationFileName);
            }
        }

        /// <summary>
        /// Returns an <see cref="HttpContext">HttpContext</see> object that provides references to the intrinsic server objects.
        /// </summary>
        public HttpContext Context
        {
            // Null until ProcessRequest gets past its checks on this instance.
            get { return _context; }
        }

        /// <summary>
        /// Gets or sets a value that specifies maximum time interval between any two requests.
        /// </summary>
        public TimeSpan CacheAliveTimeout { get; set; }

        /// <summary>
        /// Gets or sets the path which is used by the uploader to store temporarily uploaded files
        /// </summary>
        public string TempDirectory { get; set; }

        /// <summary>
        /// Enables compatibility mode for restricted code access levels
        /// </summary>
        public bool MediumTrustCompatibility { get; set; }

        /// <summary>
        /// Indicates whether the uploaded files should be automatically saved to the server
        /// in the <see cref="DestinationFolder">destination folder</see>.
        /// </summary>
        public bool AutoSave { get; set; }

        /// <summary>
        /// Specifies the name of the folder where files should be uploaded.
        /// </summary>
        public string DestinationFolder { get; set; }

        /// <summary>
        /// Throws InvalidOperationException when DestinationFolder is empty. A relative value is
        /// mapped through the saved _context, which is set before any event that leads here.
        /// </summary>
        private DirectoryInfo ResolveDestinationFolder()
        {
            string destination = DestinationFolder;
            if (string.IsNullOrEmpty(destination))
            {
                throw new InvalidOperationException(Resources.Messages.DestinationFolderCanNotBeNull);
            }

            if (!Path.IsPathRooted(destination))
            {
                destination = _context.Request.MapPath(destination);
            }

            return new DirectoryInfo(destination);
        }

        internal const string SessionParamName = "ASPNETSESSID";
        internal const string AuthenticationParamName = "ASPNETAUTHID";
    }
}
