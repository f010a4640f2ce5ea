/*
 * Builds unique temporary file paths, deletes files and directories, and finds the folder that
 * holds the running assembly. The format overloads turn a format into an extension and pass it to
 * the string overloads. Those name the file with a fresh GUID, so each call yields a new path
 * without touching disk. The two delete helpers handle failure differently: file deletion reports
 * success as a bool and swallows errors, while directory deletion retries once and then lets the
 * error propagate.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.GraphicsMill.Codecs;
using NLog;
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Dalrivex.DesignAtoms.Common
{
    public static class FsUtils
    {
        public readonly static ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public static string GetTempFilePath(IConfiguration configuration, FileFormat format)
        {
            // A format with no known extension falls back to "tmp" here, before the string
            // overload runs its own empty check.
            string extension = ImageUtils.GetImageExtension(format) ?? "tmp";
            return GetTempFilePath(configuration, extension);
        }

        public static string GetTempFilePath(IConfiguration configuration, string extension = null)
        {
            if (string.IsNullOrEmpty(extension))
            {
                extension = "tmp";
            }

            // The extension is used as given, so "png" yields a name like "<guid>.png" under the
            // configured temp directory.
            return Path.Combine(configuration.TempDirectory, Guid.NewGuid() + "." + extension);
        }

        public static string GetTempFilePath(string tempDirectory, FileFormat format)
        {
            return GetTempFilePath(tempDirectory, ImageUtils.GetImageExtension(format));
        }

        public static string GetTempFilePath(string tempDirectory, Model.Configuration.FileFormat format)
        {
            return GetTempFilePath(tempDirectory, ImageUtils.GetImageExtension(format));
        }

        /// <summary>
        /// A new GUID-named file path in the given directory; the extension may come with or
        /// without its dot and defaults to "tmp".
        /// </summary>
        public static string GetTempFilePath(string tempDirectory, string extension)
        {
            extension = string.IsNullOrEmpty(extension) ? "tmp" : extension.TrimStart('.');
            return Path.Combine(tempDirectory, Guid.NewGuid() + "." + extension);
        }

        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                // Returns true only when the file existed and was deleted; a missing file or any
                // exception from the check or the delete gives false.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static void DeleteDirectory(string folderPath)
        {
            try
            {
                // Deletes recursively. On an IOException it logs and tries exactly once more, and
                // a second failure or any other exception type reaches the caller.
                Directory.Delete(folderPath, true);
            }
            catch (IOException ex)
            {
                // retry delete directory
                _logger.Error(ex, $"Utils.DeleteDirectory: IOException occured, directory {folderPath}, take another try");
                Directory.Delete(folderPath, true);
            }
        }

        public static string GetExecutingAssemblyDir()
        {
            // CodeBase is a file URI, so its path is unescaped (for example %20 back to a space)
            // before the file name is stripped to leave the directory.
            var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }
    }
}
