using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Build facts of an assembly, by default the editor's: its version, build date,
    /// configuration and product name.
    /// </summary>
    public static class AssemblyUtils
    {
        public static Version GetVersionObject(Assembly assembly = null)
        {
            return (assembly ?? typeof(AssemblyUtils).Assembly).GetName().Version;
        }

        public static string GetVersion(Assembly assembly = null)
        {
            return GetVersionObject(assembly).ToString();
        }

        /// <summary>
        /// The time the assembly's file was written, as yyyy-MM-dd HH:mm:ss (UTC); empty for an
        /// assembly loaded from memory.
        /// </summary>
        public static string GetAssemblyDate(Assembly assembly)
        {
            var location = assembly.Location;
            return string.IsNullOrEmpty(location) || !File.Exists(location)
                ? string.Empty
                : File.GetLastWriteTimeUtc(location).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string GetAssemblyConfiguration(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? string.Empty;
        }

        /// <summary>
        /// The product name, or the assembly's name when it gives none.
        /// </summary>
        public static string GetAssemblyProductName(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
        }
    }
}
