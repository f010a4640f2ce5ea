/*
 * Keeps design state files in an on-disk file cache whose root comes from the user state cache
 * path and whose MaxSize is set to -1. Each ISerializableStorage member forwards straight to the
 * matching FileStorage method, so files are stored and read by their id.
 */
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using System.IO;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class StateStorage : FileStorage, ISerializableStorage
    {
        /// <summary>
        /// The cache root is resolved once, when the object is built, so later changes to the
        /// resolver's path do not move the cache.
        /// </summary>
        public StateStorage(IUserDataPathResolver userDataPathResolver, IApplicationEnvironment applicationEnvironment)
            : base(new FileCacheConfiguration(applicationEnvironment) { RootPath = userDataPathResolver.GetStateFileCachePath(), MaxSize = -1 }, null, true)
        {
        }

        public void AddFileWithId(string fileId, string filePath, bool isSource = false)
        {
            base.AddFileWithId(fileId, filePath);
        }

        public Stream GetReadStream(string fileId, bool isSource = false)
        {
            return base.GetReadStream(fileId);
        }

        public void AddFileWithId(string fileId, Stream fileData, bool isSource = false)
        {
            base.AddFileWithId(fileId, fileData);
        }
    }
}
