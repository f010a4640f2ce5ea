/*
 * Lists the files directly inside a directory whose extension is in a given set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class DirectoryInfoExtensionMethods
    {
        public static IEnumerable<FileInfo> GetFilesByExtensions(this DirectoryInfo dir, params string[] extensions)
        {
            // The null check runs at call time, before any file is enumerated.
            if (extensions == null)
                throw new ArgumentNullException("extensions");
            IEnumerable<FileInfo> files = dir.EnumerateFiles();

            // FileInfo.Extension keeps the leading dot and Contains compares case-sensitively, so
            // "photo.png" matches ".png" but not "png" or ".PNG".
            return files.Where(f => extensions.Contains(f.Extension));
        }
    }
}
