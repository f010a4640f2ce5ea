// Stand-in for the MultipartDataMediaFormatter package, which is not served: formatter settings and file parts.
using System.Globalization;

namespace MultipartDataMediaFormatter.Infrastructure
{
    public class MultipartFormatterSettings
    {
        /// <summary>
        /// Culture the field values are read in.
        /// </summary>
        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// A file part of a multipart body.
    /// </summary>
    public class HttpFile
    {
        public HttpFile()
        {
        }

        public HttpFile(string fileName, string mediaType, byte[] buffer)
        {
            FileName = fileName;
            MediaType = mediaType;
            Buffer = buffer;
        }

        public string FileName { get; set; }
        public string MediaType { get; set; }
        public byte[] Buffer { get; set; }
    }
}
