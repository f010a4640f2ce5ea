using System.IO;

namespace Dalrivex.DesignAtoms.Common.ExternalConverter
{
    /// <summary>
    /// Converts a native graphics, format to a format understood by DesignAtom's
    /// file parsers.
    /// </summary>
    public interface IExternalConverter
    {
        /// <summary>
        /// Returns true if the given extension is supported.
        /// </summary>
        /// <param name="extension">Extension to be checked</param>
        bool CanConvertFormat(string extension);

        /// <summary>
        /// Returns true if the given file is supported/
        /// </summary>
        /// <param name="path">Path to be checked</param>
        bool CanConvert(string path);
        
        /// <summary>
        /// Returns true if the given file is supported
        /// </summary>
        /// <param name="data">Byte array (stream) to be checked</param>
        bool CanConvert(Stream data);

        /// <summary>
        /// Converts the given data stream (in the given installation's native)
        /// format and returns a path to a convertable format.
        /// </summary>
        /// <param name="data">Native format byte array</param>
        string Convert(Stream data);

        /// <summary>
        /// Converts the given file name to convertable format and returns its path. 
        /// </summary>
        /// <param name="path">Path to the native design file</param>
        string Convert(string path);
    }
}
