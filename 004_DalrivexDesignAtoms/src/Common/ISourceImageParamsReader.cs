using System.IO;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Reads image parameters from a file or a stream; for a PDF, pageIndex picks a page counted
    /// from zero.
    /// </summary>
    public interface ISourceImageParamsReader
    {
        /// <summary>
        /// Reads the params of an image (or a page within a PDF file).
        /// </summary>
        /// <param name="file">The image</param>
        /// <param name="pageIndex">Zero-based index of page in PDF</param>
        /// <returns>Image params</returns>
        SourceImageParams GetSourceImageParams(FileInfo file, int pageIndex);

        /// <summary>
        /// Reads the params of an image (or a page within a PDF file).
        /// </summary>
        /// <param name="stream">The stream with content of an image</param>
        /// <param name="pageIndex">Zero-based index of page in PDF</param>
        /// <returns>Image params</returns>
        SourceImageParams GetSourceImageParams(Stream stream, int pageIndex);
    }
}
