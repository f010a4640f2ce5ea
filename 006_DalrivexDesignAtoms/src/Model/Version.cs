using System.Reflection;

namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Stores Design Atoms Editor version.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Gets current Design Atoms Editor version.
        /// </summary>
        /// <returns>Design Atoms Editor version.</returns>
        public static string GetCurrentVersion()
        {
            // Version of the assembly that contains this class.
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            return $"{ver.Major}.{ver.Minor}.{ver.Build}";
        }
    }
}
