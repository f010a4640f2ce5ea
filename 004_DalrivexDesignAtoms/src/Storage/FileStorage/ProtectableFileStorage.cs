using System.IO;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    /// <summary>
    /// File storage whose protected files are skipped by the cleanup. Protection is kept as a
    /// marker file in a sub-folder of the root, so it survives restarts; removing a file clears it.
    /// </summary>
    public class ProtectableFileStorage : FileStorage, IProtectableFileStorage
    {
        private const string ProtectionFolderName = "_protected";

        public ProtectableFileStorage(IFileCacheConfiguration configuration, IApplicationEnvironment applicationEnvironment, bool enableCleanup)
            : base(configuration, applicationEnvironment, enableCleanup)
        {
        }

        public void SetProtection(string fileId, bool value)
        {
            var markerPath = GetMarkerPath(fileId);
            if (value)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(markerPath));
                File.WriteAllBytes(markerPath, new byte[0]);
            }
            else
            {
                TryDeleteFile(markerPath);
            }
        }

        public bool IsProtected(string fileId)
        {
            return File.Exists(GetMarkerPath(fileId));
        }

        public override bool RemoveFile(string fileId)
        {
            SetProtection(fileId, false);
            return base.RemoveFile(fileId);
        }

        protected override bool CanRemoveOnCleanUp(string fileId)
        {
            return !IsProtected(fileId);
        }

        private string GetMarkerPath(string fileId)
        {
            return Path.Combine(RootPath, ProtectionFolderName, Path.GetFileName(GetFilePath(fileId)));
        }
    }
}
