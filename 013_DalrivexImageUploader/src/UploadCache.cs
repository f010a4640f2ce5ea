/*
 * Stores the parts of a multi-request upload on disk and reads them back, with one folder per
 * upload session under the cache root and one numbered subfolder per package. Each public
 * operation does its work inside a named mutex keyed by session ID, so requests for the same
 * session take turns. SaveRequest appends posted fields to a text file and writes the posted
 * files, joining chunked files once all their chunks are present. IsPackageCompleted counts
 * requests per package and keeps a session-level count of finished packages. The nested
 * UploadTimestamp class records last-write times, which RemoveExpiredSessions compares with
 * CacheAliveTimeout to delete stale sessions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Web;
using System.Globalization;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

namespace Dalrivex.ImageUploader
{
    internal class UploadCache: IUploadCache
    {
        const string _cacheItemPrefix = "uploadcache";
        const int _removeTryCount = 3;

        readonly DirectoryInfo _cacheRoot;

        public UploadCache(DirectoryInfo cacheRoot)
            : this(cacheRoot, false)
        {
        }

        /// <summary>
        /// Unless disableSystemMutex is set, locks are named per session and shared between
        /// processes. CacheAliveTimeout starts at 15 minutes.
        /// </summary>
        public UploadCache(DirectoryInfo cacheRoot, bool disableSystemMutex)
        {
            CacheAliveTimeout = new TimeSpan(0, 15, 0);
            _cacheRoot = cacheRoot;
            _disableSystemMutex = disableSystemMutex;
        }

        private bool _disableSystemMutex;

        /// <summary>
        /// These markers stand in for CR and LF inside stored keys and values, so that each key and
        /// each value fills exactly one line of the fields file.
        /// </summary>
        const string EncodedCR = "~~\\r~~";
        const string EncodedLF = "~~\\n~~";
        /// <summary>
        /// SaveFields appends to this file in each package folder and LoadFields reads it.
        /// LoadFiles also returns it as one of the package's files.
        /// </summary>
        const string FieldsFileName = "post";
        const int bufferSize = 4096;

        public DirectoryInfo CacheRoot
        {
            get { return _cacheRoot; }
        }        

        /// <summary>
        /// A session whose last timestamp is older than this age is deleted by
        /// RemoveExpiredSessions. Half of this age is the minimum gap between two full scans.
        /// </summary>
        public TimeSpan CacheAliveTimeout { get; set; }
        
        /// <summary>
        /// Package folders are named by the invariant-culture index, so session 'abc', package 0
        /// maps to the folder abc\0 under the root.
        /// </summary>
        private string GetPackageDirectory(string uploadSessionID, int packageIndex)
        {
            return Path.Combine(GetUploadSessionDirectory(uploadSessionID), packageIndex.ToString(CultureInfo.InvariantCulture));
        }

        internal string GetUploadSessionDirectory(string uploadSessionID)
        {
            return CombineWithin(CacheRoot.FullName, uploadSessionID);
        }

        /// <summary>
        /// Resolves name against baseDirectory and rejects any result that falls outside it or
        /// equals it. The base gets exactly one trailing separator, so a sibling such as 'cache2'
        /// cannot pass the prefix test for 'cache'. Example with base C:\cache: 'abc' gives
        /// C:\cache\abc; '..\x' gives C:\x and throws; '' resolves to C:\cache\ itself and throws
        /// because the lengths match.
        /// </summary>
        private static string CombineWithin(string baseDirectory, string name)
        {
            string root = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(root, name));
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase) || path.Length == root.Length)
                throw new ArgumentException("The name must refer to an entry inside the base directory.", "name");
            return path;
        }

        /// <summary>
        /// Only checks that the package folder exists, not that its fields or files are complete.
        /// </summary>
        public bool IsPackageCached(string uploadSessionID, int packageIndex)
        {
            return Directory.Exists(GetPackageDirectory(uploadSessionID, packageIndex));
        }

        /// <summary>
        /// Returns at once when the root is unset or missing. Full scans are throttled by the
        /// root's own timestamp: with the default 15-minute timeout, a scan runs only when no scan
        /// is recorded or the last one is more than 7.5 minutes old.
        /// </summary>
        public void RemoveExpiredSessions()
        {
            if ((CacheRoot == null) || (!CacheRoot.Exists))
                return;
            
            DateTime? rootLastScanned = new UploadTimestamp(this).Scan();

            var expiredInterval = new TimeSpan(this.CacheAliveTimeout.Ticks / 2);

            if ( !rootLastScanned.HasValue
                 || rootLastScanned.Value + expiredInterval < DateTime.UtcNow)
            {
                // Reading timestamps in all session folders, deleting expired sessions
                foreach (DirectoryInfo directory in CacheRoot.GetDirectories())
                {
                    // Each session is checked under its own session mutex, so a concurrent
                    // SaveRequest cannot refresh it during the check. Clean takes the same mutex
                    // again on this thread, and a Mutex already held by a thread can be acquired
                    // again by that thread, so the nested call does not block.
                    CallMutexProtected(directory.Name, delegate
                    {
                        // directory.FullName is passed as the session ID. Path.Combine returns an
                        // absolute second argument unchanged, so it resolves to the same folder. A
                        // folder without a timestamp file counts as expired.
                        DateTime? lastModified = new UploadTimestamp(this, directory.FullName).Scan();

                        if ( lastModified == null || lastModified + CacheAliveTimeout < DateTime.UtcNow )
                            Clean(directory.Name);
                        return null;
                    });
                }

                // Updating cache root timestamp
                new UploadTimestamp(this).Update();
            }
        }

        /// <summary>
        /// Runs code while holding the session's mutex and returns its result boxed as object. The
        /// finally block releases the mutex even when code throws. With system mutexes disabled the
        /// name is null, so each call creates its own unnamed mutex.
        /// </summary>
        private object CallMutexProtected(string uploadSessionId, MutexProtectedCode code)
        {
            Mutex mutex = GetSystemMutex(uploadSessionId);
            
            try
            {
                mutex.WaitOne();
                return code();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Deletes the whole session folder recursively. IO and access errors are swallowed, so a
        /// locked file leaves the folder in place for a later pass.
        /// </summary>
        public void Clean(string uploadSessionID)
        {
            CallMutexProtected(uploadSessionID, delegate
            {
                DirectoryInfo directory = new DirectoryInfo(GetUploadSessionDirectory(uploadSessionID));
                if (directory != null && directory.Exists)
                {
                    try
                    {
                        directory.Delete(true);
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }

                return null;
            });

        }

        /// <summary>
        /// Reads the fields file as alternating key and value lines and restores the encoded line
        /// breaks; FileMode.Open throws if the file is absent. SaveFields appends every request of
        /// a package to the same file, so a key can appear several times. Keys matched by
        /// PostFields.StandardFieldsRg keep only their first value, while each value of any other
        /// key is added, and NameValueCollection joins those values with commas.
        /// </summary>
        public NameValueCollection LoadFields(string uploadSessionID, int packageIndex)
        {
            return CallMutexProtected(uploadSessionID, delegate
            {
                string path = Path.Combine(GetPackageDirectory(uploadSessionID, packageIndex), FieldsFileName);
                NameValueCollection nameValueCollection = new NameValueCollection();
                Regex standardFieldsRg = PostFields.StandardFieldsRg;

                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            string key = streamReader.ReadLine().Replace(EncodedLF, "\n").Replace(EncodedCR, "\r");
                            string value = streamReader.ReadLine().Replace(EncodedLF, "\n").Replace(EncodedCR, "\r");

                            if (!standardFieldsRg.IsMatch(key) || nameValueCollection[key] == null)
                            {
                                nameValueCollection.Add(key, value);
                            }
                        }
                    }
                }

                return nameValueCollection;
            }) as NameValueCollection;
        }

        /// <summary>
        /// Every file directly inside the package folder becomes an entry keyed by file name,
        /// including the fields file and requests.dat when present. The _tmp chunk folders are
        /// subfolders, so they are not listed. UploadedFileInternal later picks out the keys of the
        /// form File&lt;n&gt;_&lt;index&gt;.
        /// </summary>
        public Dictionary<string, FileWrapper> LoadFiles(string uploadSessionID, int packageIndex)
        {
            return CallMutexProtected(uploadSessionID, delegate
            {
                DirectoryInfo packageDirectory = new DirectoryInfo(GetPackageDirectory(uploadSessionID, packageIndex));
                Dictionary<string, FileWrapper> dict = new Dictionary<string, FileWrapper>();

                Array.ForEach(packageDirectory.GetFiles(), f => dict.Add(f.Name, new FileWrapper(f)));
                return dict;
            }) as Dictionary<string, FileWrapper>;
        }

        /// <summary>
        /// A named mutex is shared by every process that uses the same name. The access rule grants
        /// the Everyone well-known SID full control, so processes running under other accounts can
        /// open it. The mutex is created unowned, and whether it already existed is ignored.
        /// </summary>
        internal Mutex GetSystemMutex(string uploadSessionId)
        {
            // Creating a mutex
            string mutexName = _disableSystemMutex ? null : "UploadCache_" + uploadSessionId;

            MutexSecurity securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow));
            bool isCreated;
            return new Mutex(false, mutexName, out isCreated, securitySettings); 
        }

        /// <summary>
        /// Creates the package folder if needed, appends the fields, writes the files, then
        /// refreshes the session timestamp so RemoveExpiredSessions treats the session as active.
        /// The timestamp has its own mutex, so taking it while the session mutex is held does not
        /// wait on itself.
        /// </summary>
        public void SaveRequest(string uploadSessionID, int packageIndex, NameValueCollection fields, HttpFileCollection files)
        {
            CallMutexProtected(uploadSessionID, delegate
            {
                DirectoryInfo packageDir = new DirectoryInfo(GetPackageDirectory(uploadSessionID, packageIndex));
                if (!packageDir.Exists)
                    packageDir.Create();

                SaveFields(packageDir, fields);
                SaveFiles(packageDir, files, fields);

                // Updating UploadSessionTimestamp
                new UploadTimestamp(this, uploadSessionID).Update();
                return null;
            });
        }

        /// <summary>
        /// Increments the per-session count of finished packages, stored in packages.dat as a
        /// 4-byte integer, and returns the new value. With no file, the first call writes and
        /// returns 1; the next call returns 2.
        /// </summary>
        private int SaveCompletedPackagesCount(string uploadSessionID)
        {
            return (int)CallMutexProtected(uploadSessionID, delegate
            {
                string completedPackagesDataFile = Path.Combine(GetUploadSessionDirectory(uploadSessionID), "packages.dat");                

                int value = 1;
                if (File.Exists(completedPackagesDataFile))
                {
                    using (FileStream fs = File.Open(completedPackagesDataFile, FileMode.Open))
                        value += new BinaryReader(fs).ReadInt32();
                }

                using (FileStream fs = File.Open(completedPackagesDataFile, FileMode.Create))
                    using (BinaryWriter tw = new BinaryWriter(fs))
                        tw.Write(value);

                return value;
            });
        }
        
        /// <summary>
        /// Tracks the list [requests received, requests expected] for a package in requests.dat.
        /// Trace with packageRequestCount 3: the first call starts at {1,3}, which is unequal, so
        /// it is saved; the second call reads it, makes {2,3} and saves it; the third makes {3,3}
        /// and reports complete. A count of -1 on a later call keeps the stored expected value. A
        /// package with a count of 1 completes on its first call without writing the file.
        /// </summary>
        public bool IsPackageCompleted(string uploadSessionID, int packageIndex, int packageRequestCount, out int completedPackageCount)
        {
            bool isComplete = (bool)CallMutexProtected(uploadSessionID, delegate
            {
                string packageDataFile = Path.Combine(GetPackageDirectory(uploadSessionID, packageIndex), "requests.dat");
                XmlSerializer xmlser = new XmlSerializer(typeof(List<int>));

                List<int> list = new List<int>(new int[] { 1, packageRequestCount });
                bool returnValue = false;

                if (File.Exists(packageDataFile))
                {
                    using (FileStream fs = File.Open(packageDataFile, FileMode.Open))
                        list = (List<int>)xmlser.Deserialize(fs);

                    list[0] = list[0] + 1;
                    if (packageRequestCount != -1)
                        list[1] = packageRequestCount;                    
                }

                if (list[0] == list[1])
                {
                    returnValue = true;
                }
                else
                {                    
                    using (FileStream fs = File.Open(packageDataFile, FileMode.Create))
                        xmlser.Serialize(fs, list);
                }

                return returnValue;
            });

            // When the package is not complete the out value is 1. When it is complete, the
            // session counter is updated in a separate mutex-protected call, made after the first
            // call has released the session mutex.
            completedPackageCount = 1;
            if (isComplete)
            {
                completedPackageCount = SaveCompletedPackagesCount(uploadSessionID);
            }

            return isComplete;
        }

        /// <summary>
        /// Appends rather than overwrites, so several requests for one package collect in one file.
        /// Replacing CR and LF keeps each key and value on a single line. For a key with several
        /// values, the indexer joins them with commas.
        /// </summary>
        private void SaveFields(DirectoryInfo packageDir, NameValueCollection fields)
        {
            string postPath = Path.Combine(packageDir.FullName, FieldsFileName);            
            using (Stream s = new FileStream(postPath, FileMode.Append, FileAccess.Write, FileShare.None))
            using (StreamWriter writer = new StreamWriter(s))
                foreach(string key in fields.AllKeys)
                {
                    writer.WriteLine(key.Replace("\r", EncodedCR).Replace("\n", EncodedLF));
                    writer.WriteLine(fields[key].Replace("\r", EncodedCR).Replace("\n", EncodedLF));
                }
        }

        /// <summary>
        /// Parses each posted file key with PostFields.FileRg into two indexes, which are used to
        /// look up that file's chunk count. With no chunk count, or a count of 1, the file is
        /// written whole under its key name. Otherwise each request's piece is saved as
        /// &lt;key&gt;_tmp\&lt;chunkIndex&gt;. Once the folder holds chunkCount files, the pieces
        /// are joined into &lt;key&gt; and the folder is removed. Example: with chunkCount 3 and
        /// chunks arriving in the order 2, 0, 1, the merge happens on the third request.
        /// </summary>
        private void SaveFiles(DirectoryInfo packageDir, HttpFileCollection files, NameValueCollection fields)
        {
            if (files != null)
                for (int i = 0; i < files.Count; i++)
                {
                    string uploadedFileName = files.Keys[i];
                    HttpPostedFile uploadedfile = files[i];
                    Match m = PostFields.FileRg.Match(uploadedFileName);                    
                    int nativeUploadIndex = int.Parse(m.Groups[1].Value);
                    int longUploadIndex = int.Parse(m.Groups[2].Value);
                    string chunkCountName = string.Format(PostFields.FileChunkCount, nativeUploadIndex, longUploadIndex);
                    if (string.IsNullOrEmpty(fields[chunkCountName]) || (!string.IsNullOrEmpty(fields[chunkCountName]) && PostFields.GetIntValue(fields, chunkCountName) == 1))
                    {
                        SaveFile(CombineWithin(packageDir.FullName, uploadedFileName), uploadedfile);
                    }
                    else
                    {
                        DirectoryInfo fileTmpDir = new DirectoryInfo(CombineWithin(packageDir.FullName, uploadedFileName + "_tmp"));
                        if (!fileTmpDir.Exists)
                            fileTmpDir.Create();

                        int chunkCount = PostFields.GetIntValue(fields, chunkCountName);
                        int chunkIndex = PostFields.GetIntValue(fields, string.Format(PostFields.FileChunkIndex, nativeUploadIndex, longUploadIndex));

                        SaveFile(Path.Combine(fileTmpDir.FullName, chunkIndex.ToString()), uploadedfile);

                        // Completion is judged by the number of chunk files present. A chunk sent
                        // again overwrites its own file, so it is not counted twice.
                        if (chunkCount == fileTmpDir.GetFiles().Length)
                        {
                            MergeFileChunks(fileTmpDir.FullName, CombineWithin(packageDir.FullName, uploadedFileName), chunkCount);
                            fileTmpDir.Delete(true);
                        }
                    }
                }
        }

        /// <summary>
        /// Overwrites any existing file at path with the whole posted stream.
        /// </summary>
        private void SaveFile(string path, HttpPostedFile file)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                CopyStream(file.InputStream, fs);
        }

        /// <summary>
        /// Reads the chunk files named 0 to chunkCount-1 in that order, so chunk indexes are
        /// expected to start at zero.
        /// </summary>
        private void MergeFileChunks(string srcFilePath, string dstFilePath, int chunkCount)
        {
            // Create mode replaces any existing file of that name rather than adding to it.
            using (FileStream dst = new FileStream(dstFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                for (int i = 0; i < chunkCount; i++)
                {
                    using (FileStream chunk = new FileStream(Path.Combine(srcFilePath, i.ToString()), FileMode.Open, FileAccess.Read, FileShare.None))
                        CopyStream(chunk, dst);
                }
        }

        /// <summary>
        /// Copies in 4096-byte blocks until Read returns 0, writing only the bytes actually read.
        /// </summary>
        private void CopyStream(Stream source, Stream destination)
        {
            int bytesRead;
            byte[] buffer = new byte[bufferSize];
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) != 0)
                destination.Write(buffer, 0, bytesRead);
        }
        
         /// <summary>
         /// Reads and writes a file named timestamp that holds a UTC tick count, in either the
         /// cache root or a session folder. Access is serialized by a mutex named from the folder
         /// name plus 'timestamp', which is separate from the session mutex.
         /// </summary>
         private class UploadTimestamp
        {
            const string Timestamp = "timestamp";
            UploadCache _parent;
            DirectoryInfo _location;

            private UploadTimestamp(UploadCache parent, DirectoryInfo where)
            {
                _parent = parent;
                _location = where;
            }

            public UploadTimestamp(UploadCache parent)
                : this(parent, parent.CacheRoot)
            {
            }

            /// <summary>
            /// The string goes through GetUploadSessionDirectory, so it must resolve to a folder
            /// inside the cache root.
            /// </summary>
            public UploadTimestamp(UploadCache parent, string uploadSessionId)
                : this(parent, new DirectoryInfo(parent.GetUploadSessionDirectory(uploadSessionId)))
            {
            }

            /// <summary>
            /// Creates the folder if it is missing, then overwrites the file with the current UTC
            /// ticks as an 8-byte integer.
            /// </summary>
            public void Update()
            {
                Mutex mutex = _parent.GetSystemMutex(_location.Name + Timestamp);
                try
                {
                    mutex.WaitOne();

                    DateTime now = DateTime.UtcNow;
                    string destination = Path.Combine(_location.FullName, Timestamp);

                    if (!_location.Exists)
                        _location.Create();

                    using (FileStream fs = new FileStream(destination, FileMode.Create, FileAccess.Write))
                        using (BinaryWriter writer = new BinaryWriter(fs))
                            writer.Write(now.Ticks);
                }
                finally 
                {
                    mutex.ReleaseMutex();
                }
            }

            /// <summary>
            /// Returns null when the folder or the file is missing. Otherwise it rebuilds the
            /// stored ticks into a DateTime, which callers compare with DateTime.UtcNow.
            /// </summary>
            public DateTime? Scan()
            {
                Mutex mutex = _parent.GetSystemMutex(_location.Name + Timestamp);
                try
                {
                    mutex.WaitOne();

                    string source = Path.Combine(_location.FullName, Timestamp);

                    if (_location == null || !_location.Exists || !File.Exists(source))
                        return null;

                    using (FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read))
                        using (BinaryReader reader = new BinaryReader(fs))
                            return new DateTime(reader.ReadInt64());
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// This is the work passed to CallMutexProtected. It returns object so that one helper can
        /// serve void, bool, int and collection results, which callers cast back.
        /// </summary>
        private delegate object MutexProtectedCode();
    }
}
