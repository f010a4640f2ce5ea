/*
 * Gives read-only access to files kept in one configured directory, each addressed by a bare
 * file-name id. Every public call first checks that the directory is configured and exists.
 * GetReadStream relies on FileExists, which validates the id before looking at the disk, and only
 * then opens the file.
 */
using System;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignAtoms.Storage.StaticStorage
{
    public class StaticStorage : IStaticStorage
    {
        readonly string _staticStoragePath;
        readonly ISourceImageParamsReader _imageParamsReader;

        public StaticStorage(
            IConfiguration configuration,
            ISourceImageParamsReader imageParamsReader)
        {
            _staticStoragePath = configuration.StaticStoragePath;
            _imageParamsReader = imageParamsReader;
        }

        public Stream GetReadStream(string staticStorageId)
        {
            CheckStoragePath();
            CheckIsValidId(staticStorageId);

            if(!FileExists(staticStorageId)){
                throw new FileStorageException($"Unable to get image parameters for {staticStorageId} file id.");
            }

            // FileShare.Read lets other readers open the same file at the same time; the caller
            // owns the returned stream and must dispose it.
            return new FileStream(Path.Combine(_staticStoragePath, staticStorageId), FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        
        private bool CheckIsValidId(string staticStorageId)
        {
            // Accepts only ids that are non-null, not blank after trimming, and free of every
            // character returned by Path.GetInvalidFileNameChars.
            return
                staticStorageId != null
                && !string.IsNullOrEmpty(staticStorageId.Trim())
                && !staticStorageId.Intersect(Path.GetInvalidFileNameChars()).Any();
        }

        public bool FileExists(string staticStorageId)
        {
            CheckStoragePath();
            // An invalid id reports false instead of throwing, so GetReadStream turns it into a
            // FileStorageException.
            if (!CheckIsValidId(staticStorageId))
            {
                return false;
            }

            return File.Exists(Path.Combine(_staticStoragePath, staticStorageId));
        }

        void CheckStoragePath()
        {
            // Checked on every call rather than at construction, so a directory created or removed
            // later is noticed. A missing directory throws instead of reporting files as absent.
            if (_staticStoragePath == null || !Directory.Exists(_staticStoragePath))
            {
                throw new InvalidOperationException("StaticStorage is not properly configured.");
            }
        }
    }
}
