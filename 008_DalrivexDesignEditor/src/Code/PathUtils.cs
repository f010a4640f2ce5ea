using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Dalrivex.DesignEditor.Code;

/// <summary>
/// Path helpers that give paths with the host's directory separator.
/// </summary>
public static class PathUtils
{
    public static readonly Regex NormalizeRegex = new("^[\\\\/]+|[\\\\/]+$", RegexOptions.Compiled);

    /// <summary>
    /// Null passes through unchanged. For example, "/a\b/" becomes "a/b" on Linux and "a\b" on
    /// Windows: both kinds of slash turn into the host's separator, then leading and trailing
    /// separators are stripped.
    /// </summary>
    public static string NormalizePath(string path)
    {
        path = path?.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        if (path is not null)
        {
            path = NormalizeRegex.Replace(path, "");
        }

        return path;
    }

    public static string GetRelativeFileNameWithoutExtension(string relativeTo, FileInfo file)
    {
        if (string.IsNullOrEmpty(relativeTo)) throw new ArgumentNullException(nameof(relativeTo));
        if (file is null) throw new ArgumentNullException(nameof(file));

        // The directory is made relative by removing every occurrence of relativeTo, not only a
        // leading one. A file with no directory yields just its name without extension.
        return Path.Combine(file.DirectoryName?.Replace(relativeTo, string.Empty).TrimStart(Path.DirectorySeparatorChar) ?? string.Empty, Path.GetFileNameWithoutExtension(file.Name));
    }

    public static string GetRelativePath(string relativeTo, string path)
    {
        if (string.IsNullOrEmpty(relativeTo) || string.IsNullOrEmpty(path)) throw new ArgumentException($"{nameof(relativeTo)} or {nameof(path)} cannot be null or empty");

        // The local function ensures its argument ends with a separator, so the base is treated
        // as a folder.
        Uri AppendPathSeparator(string s) => s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? new Uri(s) : new Uri(s + Path.DirectorySeparatorChar);

        var relativeToUri = AppendPathSeparator(relativeTo);
        var pathUri = new Uri(path);

        // The result is URI-unescaped so that characters like spaces come back from their %20
        // form.
        return Uri.UnescapeDataString(relativeToUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// Two folders match when their full paths are equal, ignoring case and trailing separators.
    /// </summary>
    public static bool AreFoldersMatch(DirectoryInfo first, DirectoryInfo second)
    {
        return first != null && second != null && AreFoldersMatch(first.FullName, second.FullName);
    }

    public static bool AreFoldersMatch(string first, string second)
    {
        if (first == null || second == null) return false;

        return string.Equals(Path.GetFullPath(first).TrimEnd('/', '\\'), Path.GetFullPath(second).TrimEnd('/', '\\'),
            StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A folder given relative to the gallery root is included in rootFolder (also relative) when
    /// it is that folder or lies below it.
    /// </summary>
    public static bool IsIncludedInRootFolder(string folderPath, string rootFolder)
    {
        var root = NormalizePath(rootFolder ?? string.Empty);
        var folder = NormalizePath(folderPath ?? string.Empty);

        return root.Length == 0 || folder.Equals(root, StringComparison.OrdinalIgnoreCase) ||
            folder.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The path of a file below rootPath with '/' separators, as download URLs carry it; a path
    /// outside rootPath is only given '/' separators.
    /// </summary>
    public static string ExtractFilePath(string rootPath, string filePath)
    {
        if (!string.IsNullOrEmpty(rootPath) && Path.IsPathRooted(filePath))
        {
            var root = Path.GetFullPath(rootPath).TrimEnd('/', '\\');
            var file = Path.GetFullPath(filePath);
            if (file.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                filePath = file.Substring(root.Length);
        }

        return NormalizePath(filePath)?.Replace('\\', '/');
    }

    [Obsolete("Use method from Dalrivex.DesignAtoms.Common.PathUtils.")]
    public static void EnsureFolderExists(string path)
    {
        if (Directory.Exists(path))
            return;

        Directory.CreateDirectory(path);
    }
}
