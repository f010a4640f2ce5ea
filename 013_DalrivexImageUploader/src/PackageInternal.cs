/*
 * Represents one package of an upload and decides where its data lives. The constructor either
 * keeps a single-request package in memory, or writes the request to the session's cache and asks
 * the cache whether the package is now complete, updating the session's completed-package count.
 * Fields and files not held in memory are later read lazily from the cache. UploadedFiles groups
 * the files by file index into one UploadedFileInternal per file. Objects built with initialLoad
 * false only mark themselves cached and complete, and rely on the cache for every read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

namespace Dalrivex.ImageUploader
{
    class PackageInternal : Package
    {
        private const string fieldsFileName = "post";
        private IUploadSession _uploadSession;
        private ReadOnlyCollection<UploadedFile> _uploadedFiles;
        private Dictionary<string, FileWrapper> _packageFiles;
        /// <summary>
        /// True when the package's data is in the cache; InitUploadedFilesCollection relies on it
        /// to load files when none are held in memory.
        /// </summary>
        private bool _cached;
        private int _packageIndex;
        private bool _completed;
        /// <summary>
        /// This field and _packageFiles are filled in the constructor only on the in-memory path;
        /// otherwise they stay null until first read from the cache.
        /// </summary>
        private NameValueCollection _packageFields;

        /// <summary>
        /// saveToCache forces the cache path even for a single-request package; initialLoad false
        /// skips all saving and reading, for packages rebuilt after the whole upload has finished.
        /// </summary>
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

            // A package rebuilt after the upload already has its data in the cache, so it is
            // marked cached and complete and reads everything lazily.
            if (!initialLoad)
            {
                _completed = true;
                _cached = true;
                return;
            }

            // A missing or empty request-count field becomes -1, which differs from 1 and so sends
            // the package down the cache path below.
            int packageReqeustCount = (!String.IsNullOrEmpty(requestFields[PostFields.RequestCount])
                                           ? PostFields.GetIntValue(requestFields, PostFields.RequestCount)
                                           : -1);

            // Once a package has cached data, every later request for that package is cached too.
            _cached = _uploadSession.Cache.IsPackageCached(_uploadSession.ID, _packageIndex);

            // Example: a request count of 1, nothing cached and saveToCache false take the
            // in-memory branch; a count of 3, an earlier cached request, or saveToCache true each
            // save to the cache.
            if (saveToCache || _cached || packageReqeustCount != 1)
            {
                _uploadSession.Cache.SaveRequest(_uploadSession.ID, _packageIndex, requestFields, requestFiles);
                _cached = true;
                int _completedPackagesCount = 1;
                // The out argument overwrites the initial 1; the session's count changes only when
                // the cache reports completion.
                _completed = _uploadSession.Cache.IsPackageCompleted(_uploadSession.ID, _packageIndex, packageReqeustCount, out _completedPackagesCount);
                if (_completed)
                {
                    _uploadSession.CompletedPackagesCount = _completedPackagesCount;
                }
            }
            else
            {
                // A single request carries the whole package, so it is complete at once and its
                // fields and files are copied from the request.
                _completed = true;
                _packageFields = new NameValueCollection(requestFields);
                if (requestFiles == null || requestFiles.Count == 0)
                {
                    _packageFiles = new Dictionary<string, FileWrapper>(0);
                    return;
                }
                else
                {
                    _packageFiles = new Dictionary<string, FileWrapper>(requestFiles.Count);
                    // Keys are the posted field names; Dictionary.Add throws if a name repeats.
                    foreach (string file in requestFiles)
                    {
                        _packageFiles.Add(file, new FileWrapper(requestFiles[file]));
                    }
                }
            }
        }

        /// <summary>
        /// Collection of files contained within the handler package.
        /// </summary>
        public override ReadOnlyCollection<UploadedFile> UploadedFiles
        {
            get
            {
                // Returns null, not an empty collection, while the cache still waits for other
                // requests of this package.
                if (!Completed)
                {
                    return null;
                }

                // Built once on first access and reused afterwards.
                if (_uploadedFiles == null)
                {
                    InitUploadedFilesCollection();
                }
                return _uploadedFiles;
            }
        }

        /// <summary>
        /// Builds the per-file list: PackageFileCount, read from the package fields, sets how many
        /// UploadedFileInternal objects are made, and each gets the posted files whose keys name
        /// its index. With a count of zero the result is an empty collection.
        /// </summary>
        private void InitUploadedFilesCollection()
        {
            List<UploadedFile> list = new List<UploadedFile>(0);

            int count = PackageFileCount;
            if (count > 0)
            {
                // On the cache path, files are loaded here on first need; a non-cached package
                // without files in memory is an inconsistent state and throws.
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

                if (_packageFiles == null || _packageFields == null)
                {
                    throw new InvalidOperationException();
                }

                // One slot per file index; an index outside 0 to count-1 in a key throws
                // IndexOutOfRangeException, and an index with no posted file leaves its slot null.
                Dictionary<string, FileWrapper>[] transferredFilesContainers = new Dictionary<string, FileWrapper>[count];

                foreach (KeyValuePair<string, FileWrapper> pair in _packageFiles)
                {
                    // Keys that FileRg does not match are dropped, and group 2 is taken as the
                    // file index. Example: with count 2 and matched keys whose group 2 is 0, 0 and
                    // 1, slot 0 holds two entries and slot 1 holds one.
                    Match m = PostFields.FileRg.Match(pair.Key);
                    if (m.Success)
                    {
                        int index = Int32.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                        if (transferredFilesContainers[index] == null)
                        {
                            transferredFilesContainers[index] = new Dictionary<string, FileWrapper>();
                        }
                        transferredFilesContainers[index].Add(pair.Key, pair.Value);
                    }
                }

                list = new List<UploadedFile>(count);

                // Every index gets an UploadedFileInternal, even when its slot is null.
                for (int i = 0; i < count; i++)
                {
                    UploadedFile uf = new UploadedFileInternal(this, i, transferredFilesContainers[i]);
                    list.Add(uf);
                }
            }
            _uploadedFiles = new ReadOnlyCollection<UploadedFile>(list);
        }

        internal override bool Completed
        {
            get { return _completed; }
        }

        public override NameValueCollection PackageFields
        {
            get
            {
                // Loaded from the cache on first use and kept, so later reads skip the cache.
                if (_packageFields == null)
                {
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
            get { return _packageIndex; }
        }

        public override int PackageFileCount
        {
            get
            {
                // Int32.Parse with the invariant culture throws ArgumentNullException when the
                // field is absent and FormatException when it is not a number; the value is parsed
                // again on every read.
                return Int32.Parse(PackageFields[PostFields.PackageFileCount], CultureInfo.InvariantCulture);
            }
        }

        public override Guid PackageGuid
        {
            get
            {
                // The Guid constructor throws ArgumentNullException when the field is absent and
                // FormatException when it is malformed.
                return new Guid(PackageFields[PostFields.PackageGuid]);
            }
        }

        public override int PackageCount
        {
            get
            {
                return Int32.Parse(PackageFields[PostFields.PackageCount], CultureInfo.InvariantCulture);
            }
        }
    }
}
