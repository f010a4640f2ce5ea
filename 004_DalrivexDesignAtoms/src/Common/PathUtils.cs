/*
 * Path string helpers for relative paths, folder comparison, separator normalization, folder and
 * name splitting, and file-name cleanup. Folder names are compared ignoring case, and several
 * helpers accept either slash as a separator by normalizing before they split.
 */
using System.IO;
using System.Linq;
using System;

namespace Dalrivex.DesignAtoms.Common
{
    public static class PathUtils
    {
        /// <summary>
        /// Throws unless the path starts with root, ignoring case, then cuts off the root and one
        /// leading slash. On Windows, root 'C:\a' and path 'C:\a\b\c.txt' with '/' give 'b/c.txt'.
        /// </summary>
        public static string ExtractFilePath(string root, string absoluteFilePath, char? separatorChar = null)
        {
            var separator = separatorChar ?? Path.DirectorySeparatorChar;

            if (!absoluteFilePath.StartsWith(root, StringComparison.InvariantCultureIgnoreCase))
                throw new Exception($"Unexpected: file path: '{absoluteFilePath}' is not sub path of root path: '{root}'");

            var result = absoluteFilePath.Substring(root.Length);

            if (result.StartsWith("\\") || result.StartsWith("/"))
                result = result.Substring(1);

            // Picks the separator to replace: the alternate one when the requested separator is
            // the platform's main one, otherwise the main one.
            var path = separatorChar == Path.DirectorySeparatorChar ? Path.AltDirectorySeparatorChar : Path.DirectorySeparatorChar;

            return result.Replace(path, separator);
        }

        public static bool AreFoldersMatch(DirectoryInfo folder0, DirectoryInfo folder1)
        {
            if (folder0 == null || folder1 == null)
                return false;

            return AreFoldersMatch(folder0.FullName, folder1.FullName);
        }

        public static bool AreFoldersMatch(string path0, string path1)
        {
            return path0.Equals(path1, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Compares path components rather than string prefixes, so 'C:\data\x' is inside 'c:\DATA'
        /// but 'C:\database' is not inside 'C:\data'.
        /// </summary>
        public static bool IsIncludedInRootFolder(string selectedFolder, string rootFolder)
        {
            var selectedFolderParts = NormalizePath(selectedFolder).Split(Path.DirectorySeparatorChar);
            var rootFolderParts = NormalizePath(rootFolder).Split(Path.DirectorySeparatorChar);

            if (rootFolderParts.Length > selectedFolderParts.Length)
                return false;

            for (var i = 0; i < rootFolderParts.Length; i++)
            {
                if (!AreFoldersMatch(selectedFolderParts[i], rootFolderParts[i]))
                    return false;
            }

            return true;
        }

        public static string NormalizePath(string path)
        {
            return NormalizePath(path, Path.DirectorySeparatorChar);
        }

        public static string NormalizePath(string path, char pathSeparatorChar)
        {
            return path?.Replace('/', pathSeparatorChar).Replace('\\', pathSeparatorChar);
        }

        public static bool IsRootFolder(string path)
        {
            return string.IsNullOrEmpty(path) || path == "/" || path == @"\";
        }

        public static string GetFolder(string path, char separatorChar)
        {
            return GetPathParts(path, separatorChar)[0];
        }

        public static string GetName(string path)
        {
            return GetPathParts(path, '/')[1];
        }

        /// <summary>
        /// Returns the folder and the name, splitting at the last separator after making sure the
        /// path starts with a backslash. 'a/b/c.png' becomes folder '\a\b' and name 'c.png', and
        /// 'c.png' gets folder '\'.
        /// </summary>
        private static string[] GetPathParts(string path, char separatorChar)
        {
            const char systemSeparatorChar = '\\';

            // Correct the path if needed
            path = NormalizePath(path, systemSeparatorChar);
            if (!path.StartsWith(systemSeparatorChar.ToString()))
                path = path.PadLeft(path.Length + 1, systemSeparatorChar);

            // Split here rather than by Path, which does not take '\' as a separator on every platform.
            var index = path.LastIndexOf(systemSeparatorChar);
            var folder = index == 0 ? systemSeparatorChar.ToString() : path.Substring(0, index);

            // Only the folder is converted to the requested separator; the name has no separator
            // left.
            if (systemSeparatorChar != separatorChar)
                folder = folder.Replace(systemSeparatorChar, separatorChar);

            return new[] { folder, path.Substring(index + 1) };
        }

        /// <summary>
        /// Uses both invalid sets, so on platforms where separators are invalid file-name
        /// characters they become underscores too. CleanFolderName differs: it uses only invalid
        /// path characters.
        /// </summary>
        public static string ReplaceIllegalChars(string pathPart)
        {
            return Path.GetInvalidFileNameChars()
                .Concat(Path.GetInvalidPathChars())
                .Aggregate(pathPart, (current, invalidChar) => current.Replace(invalidChar, '_'));
        }
        public static void EnsureFolderExists(string path)
        {
            if (Directory.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(path);
        }
        public static string CleanFolderName(string folderName)
        {
            return folderName == null ? null : Path.GetInvalidPathChars().Aggregate(folderName, (current, c) => current.Replace(c.ToString(), "_"));
        }

        public static bool HasExtension(string filePath, string extension)
        {
            // Takes the text after the last dot of the file name; a null path is read as empty.
            var fileExt = Path.GetFileName(filePath ?? string.Empty).Split('.').LastOrDefault();

            if (string.IsNullOrEmpty(extension))
                throw new ArgumentNullException(nameof(extension), "Extension for file extension check should be set");

            // A leading dot on the expected extension is dropped, so '.png' and 'png' match alike.
            return string.Equals(extension.TrimStart('.'), fileExt, StringComparison.OrdinalIgnoreCase);
        }
    }
}
