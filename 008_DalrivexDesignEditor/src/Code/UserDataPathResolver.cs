/*
 * Builds filesystem paths for per-user data under a root folder: the user folder, its "states" and
 * "images" subfolders, individual state files, and a shared state-file cache folder. The root
 * comes from the configuration object when one is supplied, otherwise from the path given to the
 * two-string constructor. User and state identifiers are checked so that each becomes exactly one
 * path segment. The environment's long-path prefix is prepended to user-folder paths unless the
 * path is UNC.
 */
namespace Dalrivex.DesignEditor.Code
{
    using System;
    using System.IO;
    using System.Linq;

    using Configuration;

    using DesignAtoms.Common;
    using DesignAtoms.Configuration;

    public class UserDataPathResolver : IUserDataPathResolver
    {
        private const string _stateFolder = "states";

        private const string _imageFolder = "images";

        private const string _stateFileCacheFolder = "StateFileCache";

        /// <summary>
        /// Null when the two-string constructor is used, which makes UserDataFolderPath fall back
        /// to _userDataFolderPath.
        /// </summary>
        protected readonly ISpConfiguration _spConfiguration;

        private readonly string _userDataFolderPath;

        private readonly string _longPathPrefix;

        public UserDataPathResolver(ISpConfiguration spConfiguration)
            : this(spConfiguration, new DefaultApplicationEnvironment())
        {
        }

        public UserDataPathResolver(ISpConfiguration spConfiguration, IApplicationEnvironment appEnvironment)
        {
            _spConfiguration = spConfiguration;
            _longPathPrefix = appEnvironment.GetLongPathPrefix();
        }

        public UserDataPathResolver(string userDataFolderPath, string longPathPrefix)
        {
            _userDataFolderPath = userDataFolderPath;
            _longPathPrefix = longPathPrefix;
        }

        /// <summary>
        /// Configuration takes precedence over the stored string and is read on each access rather
        /// than cached here.
        /// </summary>
        private string UserDataFolderPath
        {
            get
            {
                if (_spConfiguration != null)
                {
                    return _spConfiguration.UserDataFolderPath;
                }

                return _userDataFolderPath;
            }
        }

        public string GetUserFolderPath(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            // Characters invalid in paths become underscores, e.g. a NUL character in userId turns
            // into "_".
            var userFolderName = CleanFolderName(userId);
            // Directory separators are not invalid path characters, so values such as "a/b" or
            // ".." survive cleaning and must be rejected here.
            EnsureSingleSegment(userFolderName, "userId");

            var longSubfolderPrefix = Path.Combine(UserDataFolderPath, userFolderName);

            // new Uri throws for a relative path, so the root must be absolute; UNC roots such as
            // \\server\share get no prefix.
            return (new Uri(longSubfolderPrefix).IsUnc ? "" : _longPathPrefix) + longSubfolderPrefix;
        }

        public string GetStateFolderPath(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            return Path.Combine(GetUserFolderPath(userId), _stateFolder);
        }

        public string GetImageFolderPath(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            return Path.Combine(GetUserFolderPath(userId), _imageFolder);
        }

        private string GetStatePathWithoutExt(string userId, string stateId)
        {
            if (string.IsNullOrEmpty(stateId))
            {
                throw new ArgumentException("Parameter stateId cannot be null or an empty string.");
            }

            EnsureSingleSegment(stateId, "stateId");

            return Path.Combine(GetStateFolderPath(userId), stateId);
        }

        public string GetStatePath(string userId, string stateId, string extension)
        {
            if (string.IsNullOrWhiteSpace(stateId))
            {
                throw new ArgumentException("Parameter stateId cannot be null or an empty string.");
            }

            // For example, stateId "s1" and extension "json" give "s1.json"; a null extension
            // gives "s1.".
            var fileName = string.Format("{0}.{1}", stateId, extension);
            // The check runs on the combined name, so a separator inside the extension is rejected
            // too.
            EnsureSingleSegment(fileName, "stateId");

            return Path.Combine(GetStateFolderPath(userId), fileName);
        }

        public string GetStateFileCachePath()
        {
            // Shared across users and returned without the long-path prefix.
            return Path.Combine(UserDataFolderPath, _stateFileCacheFolder);
        }
        
        protected static string CleanFolderName(string folderName)
        {
            return Path.GetInvalidPathChars().Aggregate(folderName, (current, c) => current.Replace(c.ToString(), "_"));
        }

        private static void EnsureSingleSegment(string name, string parameterName)
        {
            // Rejects names made only of spaces and dots, such as "." or "..", and any name with a
            // separator, because GetFileName("a/b") returns "b", which differs from the input.
            if (name.Trim(' ', '.').Length == 0 || Path.GetFileName(name) != name)
            {
                throw new ArgumentException(string.Format("Parameter {0} must be a single file or folder name.", parameterName));
            }
        }
    }
}
