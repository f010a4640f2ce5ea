using System;
using System.IO;
using System.Web.Hosting;
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Resolves "~/" paths against the web application's root when hosted, otherwise against the
    /// application base directory; relative paths are resolved the same way and rooted paths are
    /// returned unchanged. A null or empty path gives null.
    /// </summary>
    public class DefaultApplicationEnvironment : IApplicationEnvironment
    {
        public string GetAbsolutePath(string pathParameter)
        {
            if (string.IsNullOrEmpty(pathParameter))
                return null;

            if (pathParameter.StartsWith("~"))
                return MapAppRelativePath(pathParameter);

            if (Path.IsPathRooted(pathParameter))
                return pathParameter;

            return Path.GetFullPath(Path.Combine(GetApplicationRoot(), pathParameter));
        }

        /// <summary>
        /// Resolves pathParameter inside directoryPath; directoryPath itself may be app-relative.
        /// </summary>
        public string GetAbsolutePath(string directoryPath, string pathParameter)
        {
            if (string.IsNullOrEmpty(pathParameter))
                return null;

            if (pathParameter.StartsWith("~") || Path.IsPathRooted(pathParameter) || string.IsNullOrEmpty(directoryPath))
                return GetAbsolutePath(pathParameter);

            return Path.Combine(GetAbsolutePath(directoryPath), pathParameter);
        }

        /// <summary>
        /// On Windows the "\\?\" prefix lifts the 260-character path limit; other systems need none.
        /// </summary>
        public string GetLongPathPrefix()
        {
            return Path.DirectorySeparatorChar == '\\' ? @"\\?\" : string.Empty;
        }

        private static string MapAppRelativePath(string path)
        {
            // Mono's MapPath gives null outside a request: the path is then resolved against the root.
            if (HostingEnvironment.IsHosted && HostingEnvironment.MapPath(path) is string mapped)
                return mapped;

            var relative = path.TrimStart('~').TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(GetApplicationRoot(), relative);
        }

        private static string GetApplicationRoot()
        {
            return HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
