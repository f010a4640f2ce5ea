/*
 * Processes one upload POST for one package. It reads the form and files, adds posted file names
 * to a copy of the form, and takes the package GUID as the session ID. It then builds a
 * PackageInternal, which keeps the data in memory or caches it and may update
 * CompletedPackagesCount. Once the package is complete, FileUploaded is raised per file. When the
 * completed count equals the posted package count, every package is rebuilt from the cache for
 * AllFilesUploaded, and the session's cache data is cleaned.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Web;

namespace Dalrivex.ImageUploader
{
    internal class UploadSession : IUploadSession
    {
        private HttpFileCollection _requestFiles;
        private NameValueCollection _requestFields;
        private string _id;
        private Package[] _packages;
        private IUploadCache _cache;

        /// <summary>
        /// Written by PackageInternal only when the cache reports a package complete; a package
        /// kept in memory leaves it at zero.
        /// </summary>
        public int CompletedPackagesCount { get; set; }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;
        public bool EnableRequestValidation { get; set; }

        public UploadSession(IUploadCache uploadCache)
        {
            if (uploadCache == null)
            {
                throw new ArgumentNullException("uploadCache");
            }

            _cache = uploadCache;
        }

        public void ProcessRequest(HttpContext context)
        {
            if (EnableRequestValidation && !ValidateContext(context))
            {
                throw new UploadException("Upload request is invalid.");
            }

            _requestFields = context.Request.Form;
            _requestFiles = context.Request.Files;
            _requestFields = AddFileNames(_requestFields, _requestFiles);
            // The Guid constructor throws on a missing or malformed value; ToString gives the
            // lowercase hyphenated form, so differently written GUIDs map to one ID.
            _id = new Guid(_requestFields[PostFields.PackageGuid]).ToString();
            int packageIndex = PostFields.GetIntValue(_requestFields, PostFields.PackageIndex);
            int packageCount = PostFields.GetIntValue(_requestFields, PostFields.PackageCount);
            // Passed as saveToCache: with AllFilesUploaded subscribers every package is cached, so
            // the final rebuild can read it back.
            bool saveInMemory = AllFilesUploaded != null;
            Package package = new PackageInternal(this, packageIndex, saveInMemory, true);
            // An incomplete package ends processing here with no event raised, waiting for its
            // other requests.
            if (package.Completed)
            {
                EventHandler<FileUploadedEventArgs> hd = FileUploaded;
                if (hd != null)
                {
                    foreach (UploadedFile uf in package.UploadedFiles)
                    {
                        hd.Invoke(this, new FileUploadedEventArgs(uf));
                    }
                }
                // Example: with a package count of 3, this runs on the request after which the
                // cache reports 3 completed packages.
                if (CompletedPackagesCount == packageCount)
                {
                    if (AllFilesUploaded != null)
                    {
                        // Rebuilt packages load lazily from the cache, and Cache.Clean for this ID
                        // runs right after the event returns.
                        _packages = new PackageInternal[packageCount];
                        for (int i = 0; i < packageCount; i++)
                        {
                            _packages[i] = new PackageInternal(this, i, false, false);
                        }
                        AllFilesUploaded.Invoke(this, new AllFilesUploadedEventArgs(this));
                    }
                    Cache.Clean(ID);
                    Cache.RemoveExpiredSessions();
                }
            }
        }

        /// <summary>
        /// Returns a copy of the form with a file-name field for each posted file whose name is not
        /// already present. Indices come from FileRg groups 1 and 2 and fill the
        /// PostFields.FileName format; a key FileRg does not match leaves the groups empty, and
        /// Int32.Parse throws FormatException. Only a file whose chunk-index field is absent, empty
        /// or "0" supplies its name, so a later chunk such as "2" adds nothing.
        /// </summary>
        private NameValueCollection AddFileNames(NameValueCollection requestFields, HttpFileCollection requestFiles)
        {
            NameValueCollection nvc = new NameValueCollection(requestFields);
            foreach (string file in requestFiles)
            {
                Match m = PostFields.FileRg.Match(file);

                int packIndex = Int32.Parse(m.Groups[1].Value);
                int fileIndex = Int32.Parse(m.Groups[2].Value);

                string fileNameName = String.Format(PostFields.FileName, packIndex, fileIndex);
                if (nvc[fileNameName] == null)
                {
                    // only first chunk has file name, so we can't just always modify file name here
                    string chunkIndex = requestFields[String.Format(PostFields.FileChunkIndex, packIndex, fileIndex)];
                    if (String.IsNullOrEmpty(chunkIndex) || chunkIndex == "0")
                    {
                        nvc.Add(fileNameName, requestFiles[file].FileName);
                    }
                }
            }

            return nvc;
        }

        /// <summary>
        /// Valid means a POST whose form carries both the request-complete and package GUID fields;
        /// this is checked only when EnableRequestValidation is set.
        /// </summary>
        private bool ValidateContext(HttpContext context)
        {
            if (context == null)
            {
                return false;
            }
            HttpRequest request = context.Request;

            bool result = request != null && request.HttpMethod == "POST" &&
                request.Form[PostFields.RequestComplete] != null &&
                request.Form[PostFields.PackageGuid] != null;

            return result;
        }

        /// <summary>
        /// Calls are omitted unless DEBUG is defined; the request is passed to every
        /// UploadSessionTraceListener registered in Debug.Listeners.
        /// </summary>
        [Conditional("DEBUG")]
        void DumpRequest(HttpRequest request)
        {
            UploadSessionTraceListener l = null;
            foreach(TraceListener tl in Debug.Listeners)
            {
                l = tl as UploadSessionTraceListener;
                if (l != null)
                {
                    l.DumpRequest(request);
                }
            }
        }

        public string ID
        {
            get { return _id; }
        }

        public IUploadCache Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// _packages is set only when all packages completed while AllFilesUploaded had
        /// subscribers; the returned array is a shallow copy, so callers can reorder it without
        /// affecting the session.
        /// </summary>
        public Package[] GetPackages()
        {
            return (Package[])_packages.Clone();
        }

        public NameValueCollection GetRequestFields()
        {
            return _requestFields;
        }

        public HttpFileCollection GetRequestFiles()
        {
            return _requestFiles;
        }
    }
}
