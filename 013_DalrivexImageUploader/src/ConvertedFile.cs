using System;
using System.Globalization;
using System.Collections.Specialized;
using System.IO;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Provides properties, that represent information about single file over HTTP.
    /// </summary>
    public class ConvertedFile
    {
        /// <summary>
        /// 4096 bytes.
        /// </summary>
        private const int bufferSize = 0x1000;

        private UploadedFile _uploadedFile;
        private int _index;
        private FileWrapper _file;
        private NameValueCollection _fields;

        /// <summary>
        /// index must be zero or more; uploadedFile and file must not be null, otherwise the
        /// constructor throws.
        /// </summary>
        internal ConvertedFile(UploadedFile uploadedFile, int index, FileWrapper file)
        {
            if (uploadedFile == null)
            {
                throw new ArgumentNullException("uploadedFile");
            }
            
            if (index < 0)
            {
                throw new ArgumentException("index");
            }
            
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            _uploadedFile = uploadedFile;
            _index = index;
            _file = file;
        }

        private NameValueCollection Fields
        {
            // Loaded lazily and cached; later changes to the package's field collection object are
            // not picked up.
            get
            {
                if (_fields == null)
                {
                    _fields = _uploadedFile.Package.PackageFields;
                }
                return _fields;
            }
        }

        /// <summary>
        /// File transfer mode.
        /// </summary>
        public string Mode
        {
            // Every metadata property below builds its field name by formatting a PostFields
            // pattern with this file's index first and the owning uploaded file's index second,
            // both in invariant culture.
            get
            {
                return PostFields.GetStringValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileMode,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// File name
        /// </summary>
        public string Name
        {
            get
            {
                return PostFields.GetStringValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileName,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// File size in bytes
        /// </summary>
        public int Size
        {
            get
            {
                // The value comes from the posted form fields, not from the length of the stream.
                return PostFields.GetIntValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileSize,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// File width for images, 0 for nonimages
        /// </summary>
        public int Width
        {
            get
            {
                return PostFields.GetIntValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileWidth,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// File height for images, 0 for nonimages
        /// </summary>
        public int Height
        {
            get
            {
                return PostFields.GetIntValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileHeight,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// File hash code
        /// </summary>
        public string HashCodeMd5
        {
            get
            {
                return PostFields.GetStringValue(
                    this.Fields,
                    String.Format(
                        PostFields.FileHashCodeMd5,
                        _index.ToString(CultureInfo.InvariantCulture),
                        _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)
                    )
                );
            }
        }

        /// <summary>
        /// Gets the <see cref="System.IO.Stream"/> object associated with the uploaded file.
        /// </summary>        
        public Stream FileStream
        {
            get
            {
                // For a file on disk each read opens a new stream, which the caller must close.
                return _file.InputStream;
            }
        }

        /// <summary>
        /// Sets value that indicates the path where a copy of the uploaded file will be saved on the server.
        /// </summary>
        /// <param name="fileName">A string that contains the path of the file on the Web server.</param>
        public void SaveAs(string fileName)
        {
            _file.SaveAs(fileName);
        }

        /// <summary>
        /// Sets value that indicates the path where a copy of the uploaded file will be moved on the server.
        /// </summary>
        /// <param name="fileName">A string that contains the path of the file on the Web server.</param>
        public void MoveTo(string fileName)
        {
            // For a posted file this saves a copy, as SaveAs does.
            _file.MoveTo(fileName);
        }
        /// <summary>
        /// Gets the index of the converted file.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
    }
}
