/*
 * Represents one upload package, made of form fields plus files, and builds it from an upload
 * session's current request. PackageInternal's constructor decides whether the request is kept in
 * memory or written through the session's cache. Later property reads pull fields, and files on
 * demand, from whichever holds them. The counts and the GUID are parsed from the package fields on
 * every read. UploadedFiles groups the stored files by the index embedded in each post key, giving
 * one UploadedFile per index.
 */
using System;
using PostFields = Dalrivex.ImageUploader.PostFields;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Represents set of file and form fields uploaded at once by ImageUploaderFlash control.
    /// </summary>
    public abstract class Package
    {
        /// <summary>
        /// Gates UploadedFiles, which returns null until this is true.
        /// </summary>
        internal abstract bool Completed { get;}

        /// <summary>
        /// Number of all packages uploaded within current Upload state 
        /// </summary>
        public abstract int PackageCount { get;}


        public abstract NameValueCollection PackageFields { get;}

        /// <summary>
        /// Number of files in current package
        /// </summary>
        public abstract int PackageFileCount { get;}

        /// <summary>
        /// Unique GUID of current upload package
        /// </summary>
        public abstract Guid PackageGuid { get;}

        /// <summary>
        /// Index of  current upload package for Upload state
        /// </summary>
        public abstract int PackageIndex { get;}

        /// <summary>
        /// Collection of uploaded files. 
        /// </summary>
        public abstract ReadOnlyCollection<UploadedFile> UploadedFiles { get;}

        internal abstract IUploadSession UploadSession {get;}
    }

    internal class PackageInternal : Package
    {
        const string fieldsFileName = "post";

        private IUploadSession _uploadSession;

        private ReadOnlyCollection<UploadedFile> _uploadedFiles;

        /// <summary>
        /// Files keyed by post field name. Single-request packages fill this in the constructor;
        /// otherwise it is loaded from the cache on first need.
        /// </summary>
        private Dictionary<string, FileWrapper> _packageFiles;

        /// <summary>
        /// When true, fields and files must be read from the session cache.
        /// </summary>
        private bool _cached;
        private int _packageIndex;
        private bool _completed;

        private NameValueCollection _packageFields;

        internal PackageInternal(IUploadSession uploadSession, int index, bool saveToCache, bool initialLoad)
        {
            if (uploadSession == null)
            {
                throw new ArgumentNullException("uploadSession");
            }
            if (index < 0)
            {
                throw new ArgumentException("Index should be non-negative number.", "index");
            }
            _uploadSession = uploadSession;
            _packageIndex = index;

            NameValueCollection requestFields = _uploadSession.GetRequestFields();
            HttpFileCollection requestFiles = _uploadSession.GetRequestFiles();

            // A non-initial load stores no request data. The package is taken as complete and held
            // in the cache, so fields and files load lazily from there.
            if (!initialLoad)
            {
                _completed = true;
                _cached = true;
                return;
            }

            //Looking whether we already have this package in cache
            int requestCount = !String.IsNullOrEmpty(requestFields[PostFields.RequestCount]) ?
                PostFields.GetIntValue(requestFields, PostFields.RequestCount) : -1;
            // requestCount, just computed, is -1 when the post has no RequestCount field. Whether
            // this index is already cached is checked by session ID and package index.
            _cached = _uploadSession.Cache.IsPackageCached(_uploadSession.ID, _packageIndex);

            //If we don't need to save packages into cache, we load the package from post, otherwise save it into cache.
            if (saveToCache || _cached || requestCount != 1)
            {
                // Reached when caching is forced, when this package is already cached, or when
                // requestCount is anything but 1, including -1. Example: with requestCount 3, this
                // part is stored and the package stays incomplete until the cache reports it
                // complete.
                _uploadSession.Cache.SaveRequest(_uploadSession.ID, _packageIndex, requestFields, requestFiles);
                _cached = true;

                //Checking for package completion
                int completedPackagesCount = 1;
                // The out argument overwrites the initial 1, and the session's count changes only
                // when the package completes.
                _completed = _uploadSession.Cache.IsPackageCompleted(_uploadSession.ID, _packageIndex, requestCount, out completedPackagesCount);

                if (_completed)
                {
                    _uploadSession.CompletedPackagesCount = completedPackagesCount;
                }
            }
            else
            {
                // Single-request, uncached path: the package is complete at once, with fields
                // copied and files wrapped straight from the request, and nothing is written to
                // the cache.
                _completed = true;


                // A copy, so later changes to the request collection don't reach the package
                // fields.
                _packageFields = new NameValueCollection(requestFields);

                if (requestFiles == null ||
                requestFiles.Count == 0)
                {
                    _packageFiles = new Dictionary<string, FileWrapper>(0);
                }

                else
                {
                    _packageFiles = new Dictionary<string, FileWrapper>(requestFiles.Count);
                    foreach (string name in requestFiles)
                    {
                        _packageFiles.Add(name, new FileWrapper(requestFiles[name]));
                    }
                }
            }
        }

        public override ReadOnlyCollection<UploadedFile> UploadedFiles
        {
            get
            {
                // Null while incomplete; once built, the same collection is returned on every
                // later read.
                if (!this.Completed)
                {
                    return null;
                }

                if (_uploadedFiles == null)
                {
                    InitUploadedFilesCollection();
                }
                return _uploadedFiles;
            }
        }

        private void InitUploadedFilesCollection()
        {
            List<UploadedFile> uploadedFiles = new List<UploadedFile>(0);

            // PackageFileCount parses the fields, loading them from the cache if needed. It throws
            // if the count field is missing or not an integer.
            int fileCount = this.PackageFileCount;
            if (fileCount > 0)
            {

                //Lazy load of files collection
                if (_packageFiles == null)
                {
                    if (_cached)
                    {
                        _packageFiles = _uploadSession.Cache.LoadFiles(_uploadSession.ID, _packageIndex);
                    }
                    else
                    {
                        throw new InvalidOperationException("Package claims to be non-cached, but package files is null.");
                    }
                }

                // Both fields and files must be present from here on; a null result from either
                // cache load ends the build with an exception.
                if (_packageFiles == null || _packageFields == null)
                {
                    throw new InvalidOperationException();
                }

                //Splitting package files by file index
                Dictionary<string, FileWrapper>[] filesByFileIndex = new Dictionary<string, FileWrapper>[fileCount];
                Match match;
                int fileIndex;

                // Each key matching FileRg goes into the bucket for the index in its second
                // capture group. Keys that don't match, or whose index is not an integer from 0 to
                // fileCount-1, are dropped. Example: with fileCount 2, keys indexed 0 and 1 are
                // grouped, and one indexed 5 is ignored.
                foreach (KeyValuePair<string,FileWrapper> postFile in _packageFiles)
                {
                    match = PostFields.FileRg.Match(postFile.Key);
                    if (match.Success)
                    {
                        if (!int.TryParse(match.Groups[2].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out fileIndex)
                            || fileIndex < 0 || fileIndex >= fileCount)
                        {
                            continue;
                        }
                        if (filesByFileIndex[fileIndex] == null)
                        {
                            filesByFileIndex[fileIndex] = new Dictionary<string, FileWrapper>();
                        }
                        filesByFileIndex[fileIndex].Add(postFile.Key, postFile.Value);
                    }
                }

                uploadedFiles = new List<UploadedFile>(fileCount);

                for (int i = 0; i < fileCount; i++)
                {
                    // An index with no matching keys passes a null dictionary, so the list always
                    // holds exactly fileCount entries.
                    UploadedFile file = new UploadedFileInternal(this, i, filesByFileIndex[i]);
                    uploadedFiles.Add(file);
                }
            }

            // When the file count is 0 or less, this wraps the empty initial list.
            _uploadedFiles = new ReadOnlyCollection<UploadedFile>(uploadedFiles);

        }

        internal override bool Completed
        {
            get { return _completed; }
        }

        public override NameValueCollection PackageFields
        {
            get 
            {
                if (_packageFields == null)
                {
                    // Loaded from the cache only on the first read. For single-request packages,
                    // the constructor has already set it.
                    _packageFields = _uploadSession.Cache.LoadFields(_uploadSession.ID, PackageIndex);
                }
                return _packageFields;
            }
        }

        internal override IUploadSession UploadSession
        {
            get { return _uploadSession; }
        }

        public override int PackageIndex
        {
	        get { return _packageIndex;}
        }

        public override int PackageFileCount
        {
	        // Parsed on every read with the invariant culture.
	        get { return int.Parse(PackageFields[PostFields.PackageFileCount],CultureInfo.InvariantCulture);}
        }

        public override Guid PackageGuid
        {
	        // The Guid constructor throws if the field is missing or not in a GUID format.
	        get { return new Guid(PackageFields[PostFields.PackageGuid]);}
        }

        public override int PackageCount
        {
	        get { return int.Parse(PackageFields[PostFields.PackageCount], CultureInfo.InvariantCulture);}
        }

        
    }
}
