/*
 * Maps a user id and a state id to a backup file under the configured user-data folder, laid out
 * as user folder, then "backupstates", then "<stateId>.st". It also maps such a file path back to
 * its id pair. GetBackupStatePath builds on GetBackupStateFolderPath and rejects any state id
 * whose resolved file would fall outside that folder. GetBackupStateFiles walks every user
 * folder's backup subfolder to list all stored backups.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignEditor.Code.Configuration;
using JetBrains.Annotations;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class BackupStatePathResolver : UserDataPathResolver, IBackupStatePathResolver
    {
        private const string BackupStateFolder = "backupstates";
        private const string BackupStateExtWithDot = ".st";

        public BackupStatePathResolver(ISpConfiguration spConfiguration)
            : base(spConfiguration)
        {
        }

        public string GetBackupStatePath(string userId, string stateId)
        {
            if (string.IsNullOrWhiteSpace(userId))
                throw new System.ArgumentException(@"User ID cannot be null or an empty.", nameof(userId));
            if (string.IsNullOrWhiteSpace(stateId))
                throw new System.ArgumentException(@"State ID cannot be null or an empty.", nameof(stateId));

            var folderPath = GetBackupStateFolderPath(userId);
            var filePath = Path.Combine(folderPath, $"{stateId}{BackupStateExtWithDot}");

            // The folder path is trimmed of trailing separators because GetDirectoryName returns a
            // directory without one; otherwise the two paths would never compare equal.
            var fullFolderPath = Path.GetFullPath(folderPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fileDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));

            // A state id such as "../x" or "a/b" resolves to a different directory than the backup
            // folder and is rejected. The comparison ignores case.
            if (!string.Equals(fileDirectory, fullFolderPath, System.StringComparison.OrdinalIgnoreCase))
                throw new System.ArgumentException(@"State ID must not point outside the backup state folder.", nameof(stateId));

            return filePath;
        }

        public string GetBackupStateFolderPath(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
                throw new System.ArgumentException(@"User ID cannot be null or an empty.", nameof(userId));

            // User folder names come from CleanFolderName, not the raw user id.
            return Path.Combine(_spConfiguration.UserDataFolderPath, CleanFolderName(userId), BackupStateFolder);
        }

        [ItemNotNull]
        public static KeyValuePair<string, string> GetBackupStateIds([NotNull, PathReference] string filePath)
        {
            // The user id is the name of the folder two levels above the file, which is the user
            // folder as it exists on disk. The state id is the file name without ".st". A path
            // with fewer than two parent folders gives a null user id.
            var userId = new DirectoryInfo(filePath).Parent?.Parent?.Name;
            var stateId = Path.GetFileNameWithoutExtension(filePath);

            return new KeyValuePair<string, string>(userId, stateId);
        }

        /// <summary>
        /// Lazy returns all the backup state file paths
        /// </summary>
        public IEnumerable<string> GetBackupStateFiles()
        {
            // Directory.GetDirectories runs as soon as this is called. The Select, Where and
            // SelectMany steps run only when the result is enumerated. User folders without a
            // backupstates subfolder are skipped.
            return Directory.GetDirectories(_spConfiguration.UserDataFolderPath)
                .Select(x => Path.Combine(x, BackupStateFolder))
                .Where(Directory.Exists)
                .SelectMany(Directory.GetFiles);
        }
    }
}
