using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrivex.DesignAtoms.Storage
{
    /// <summary>
    /// A package of named files kept in one stream, used as serializable storage for states and
    /// canvases. Names use '/' between folders whatever the system's separator.
    /// </summary>
    public abstract class BaseArchive : ISerializableStorage, IDisposable
    {
        /// <summary>
        /// Opens an existing archive for reading.
        /// </summary>
        public static BaseArchive CreateArchive(Stream stream)
        {
            return new TarArchive.TarArchive(stream, TarArchive.TarArchive.Mode.Read);
        }

        public abstract void AddFileWithId(string fileId, string filePath, bool isSource = false);

        public abstract void AddFileWithId(string fileId, Stream fileData, bool isSource = false);

        /// <summary>
        /// Gives a stream over the stored file, or null when there is none.
        /// </summary>
        public abstract Stream GetReadStream(string fileId, bool isSource = false);

        public abstract bool FileExists(string fileId);

        /// <summary>
        /// The names of all files, in the order they are stored.
        /// </summary>
        public abstract IEnumerable<string> GetFileList();

        /// <summary>
        /// Archived files have no access time to keep.
        /// </summary>
        public void UpdateLastAccessTime(string storageId)
        {
        }

        public abstract void Dispose();

        protected static string NormalizeName(string fileId)
        {
            return fileId.Replace('\\', '/').TrimStart('/');
        }
    }
}
