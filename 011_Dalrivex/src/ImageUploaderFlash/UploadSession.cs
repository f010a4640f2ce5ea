/*
 * Processes one upload request. It validates the POST, copies its form fields, adds a file-name
 * field for each posted file, and uses the package GUID as the session ID. It builds a
 * PackageInternal for the current package index. If that package is complete, it raises
 * FileUploaded for each file. Once CompletedPackagesCount equals the posted package count, it
 * builds every package, raises AllFilesUploaded, and then cleans this session and any expired ones
 * from the cache.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using PostFields = Dalrivex.ImageUploader.PostFields;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Runtime;
    using System.Security.Permissions;
    using System.Web;
    using System.Text.RegularExpressions;

    internal class UploadSession : IUploadSession
    {
        /// <summary>
        /// Hold the current request's files and the copied, augmented field collection.
        /// GetRequestFields and GetRequestFiles return them for the event arguments.
        /// </summary>
        private HttpFileCollection _requestFiles;
        private NameValueCollection _requestFields;

        private string _id;
        /// <summary>
        /// Assigned only just before AllFilesUploaded is raised, when all packages are rebuilt from
        /// index 0 to packageCount - 1.
        /// </summary>
        private Package[] _packages;
        private IUploadCache _cache;
        /// <summary>
        /// This class only reads it, comparing it with the posted package count after a package
        /// completes.
        /// </summary>
        public int CompletedPackagesCount { get; set; }

        public event EventHandler<FileUploadedEventArgs> FileUploaded;
        public event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;

        public UploadSession(IUploadCache uploadCache)
        {
            // A session cannot work without a cache, so null is rejected at construction.
            if (uploadCache == null)
            {
                throw new ArgumentNullException("uploadCache");
            }

            _cache = uploadCache;
        }

        public void ProcessRequest(HttpContext context)
        {
            // A request missing POST, RequestComplete or PackageGuid raises UploadException rather
            // than returning quietly as UploadHandler does for non-POST requests.
            if (!ValidateContext(context))
            {
                throw new UploadException("Upload request is invalid.");
            }

            _requestFields = context.Request.Form;
            _requestFiles = context.Request.Files;

            // Request.Form is read-only, so the file names are added to a copy, which replaces the
            // field reference.
            _requestFields = AddFileNames(_requestFields, _requestFiles);

            // A PackageGuid value that is not a valid GUID makes the Guid constructor throw
            // FormatException. Valid values are normalised to the lowercase hyphenated form, so
            // every request with the same GUID shares one ID and one set of cache entries.
            _id = new Guid(_requestFields[PostFields.PackageGuid]).ToString();

            int packageIndex = PostFields.GetIntValue(_requestFields, PostFields.PackageIndex);
            int packageCount = PostFields.GetIntValue(_requestFields, PostFields.PackageCount);

            // Computed from whether AllFilesUploaded has subscribers and passed to PackageInternal
            // with the current package index.
            bool loadFiles = (AllFilesUploaded != null);
            
            Package package = new PackageInternal(this, packageIndex, loadFiles, true);

            if (package.Completed)
            {
                EventHandler<FileUploadedEventArgs> fileUploadedHandler = FileUploaded;
                if (fileUploadedHandler != null)
                {
                    foreach (UploadedFile file in package.UploadedFiles)
                    {
                        fileUploadedHandler(this, new FileUploadedEventArgs(file));
                    }
                }

                // Reached only after the current package completes. For example, with packageCount
                // 3 the final step runs once CompletedPackagesCount reads 3.
                if (CompletedPackagesCount == packageCount)
                {
                    if (AllFilesUploaded != null)
                    {
                        // The packages must be in _packages before the event arguments are built,
                        // because the AllFilesUploadedEventArgs constructor reads them through
                        // GetPackages.
                        _packages = new PackageInternal[packageCount];
                        for (int i = 0; i < packageCount; ++i)
                        {
                            _packages[i] = new PackageInternal(this, i, false, false);
                        }

                        AllFilesUploaded(this, new AllFilesUploadedEventArgs(this));
                    }

                    // Cleanup runs after AllFilesUploaded subscribers return, so they can still
                    // read cached data. It also runs when there are no subscribers.
                    Cache.Clean(ID);
                    Cache.RemoveExpiredSessions();
                }
            }
        }

        /// <summary>
        /// For each posted file key, the regex's groups 1 and 2 supply a package index and a file
        /// index, for example 0 and 2. These are formatted into the FileName field name, which gets
        /// the uploaded file's client file name unless the form already sent that field. A key that
        /// does not match leaves the groups empty, and int.Parse throws FormatException.
        /// </summary>
        private NameValueCollection AddFileNames(NameValueCollection requestFields, HttpFileCollection requestFiles)
        {
            // Copies the incoming fields, so adding to result leaves the request's own collection
            // untouched.
            NameValueCollection result = new NameValueCollection(requestFields);
            Match match;
            int packageIndex, fileIndex;
            string docName;
            foreach (string key in requestFiles)
            {
                match = PostFields.FileRg.Match(key);
                packageIndex = int.Parse(match.Groups[1].Value);
                fileIndex = int.Parse(match.Groups[2].Value);
                docName = string.Format(PostFields.FileName, packageIndex, fileIndex);
                if (result[docName] == null)
                {
                    result.Add(docName, requestFiles[key].FileName);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks only that the request is a POST and that RequestComplete and PackageGuid are
        /// present. Their values are not inspected here.
        /// </summary>
        private bool ValidateContext(HttpContext context)
        {
            if (context == null)
            {
                return false;
            }

            HttpRequest request = context.Request;
            bool result = request != null
                        && request.HttpMethod == "POST"
                        && request.Form[PostFields.RequestComplete] != null
                        && request.Form[PostFields.PackageGuid] != null;
            return result;
        }

        /// <summary>
        /// Calls are kept only in builds that define DEBUG. The method hands the request to every
        /// UploadSessionTraceListener registered in Debug.Listeners.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpRequest(HttpRequest request)
        {
            foreach (TraceListener tr in Debug.Listeners)
            {
                UploadSessionTraceListener usTr = tr as UploadSessionTraceListener;
                if (usTr != null)
                {
                    usTr.DumpRequest(request);
                }
            }
        }

        #region IUploadSession Members

        public string ID
        {
            get
            {
                return _id;
            }
        }
        
        public IUploadCache Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Returns a shallow copy of the array. The Package objects themselves are shared with the
        /// session.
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
        #endregion
    }
}
