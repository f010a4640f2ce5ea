/*
 * Exposes one converted version of an uploaded file: its mode, name, size and dimensions are read
 * from the upload package's posted fields, and its content, saving and moving go through the
 * FileWrapper given at construction. Each field key is built by formatting a PostFields pattern
 * with this converted file's index and the owning UploadedFile's index, so the same pattern
 * addresses a different entry per converted file and per uploaded file.
 */
using System;
using PostFields = Dalrivex.ImageUploader.PostFields;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a converted file.</para>
    /// </summary>
    public class ConvertedFile
    {
        private const int bufferSize = 4096;

        private UploadedFile _uploadedFile;
        private int _index;
        private FileWrapper _file;
        private NameValueCollection _fields;

        /// <summary>
        /// Requires a non-null uploaded file and file and a non-negative index; a negative index
        /// throws ArgumentException.
        /// </summary>
        internal ConvertedFile(UploadedFile uploadedFile, int index, FileWrapper file)
        {
            if (uploadedFile == null)
                throw new ArgumentNullException("uploadedFile");

            if (index < 0)
                throw new ArgumentException("index");

            if (file == null)
                throw new ArgumentNullException("file");

            _uploadedFile = uploadedFile;
            _index = index;
            _file = file;
        }

        /// <summary>
        /// Taken from the package on first access and reused, so later reads do not query the
        /// package again.
        /// </summary>
        private NameValueCollection Fields
        {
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
        /// <para>Gets the processing mode for the converted file.</para>
        /// </summary>
        public string Mode
        {
            get
            {
                // With index 1 on uploaded file 3, the pattern is filled with "1" and "3";
                // invariant culture keeps the digits plain whatever the thread culture.
                return PostFields.GetStringValue(Fields, String.Format(PostFields.FileMode, _index.ToString(CultureInfo.InvariantCulture), _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// <para>Gets the name of the converted file.</para>
        /// </summary>
        public string Name
        {
            get
            {
                return PostFields.GetStringValue(Fields, String.Format(PostFields.FileName, _index.ToString(CultureInfo.InvariantCulture), _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// <para>Gets the size of the converted file (in bytes).</para>
        /// </summary>
        public int Size
        {
            get
            {
                return PostFields.GetIntValue(Fields, String.Format(PostFields.FileSize, _index.ToString(CultureInfo.InvariantCulture), _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// <para>Gets the width of the converted file.</para>
        /// </summary>
        public int Width
        {
            get
            {
                return PostFields.GetIntValue(Fields, String.Format(PostFields.FileWidth, _index.ToString(CultureInfo.InvariantCulture), _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// <para>Gets the height of the converted file.</para>
        /// </summary>
        public int Height
        {
            get
            {
                return PostFields.GetIntValue(Fields, String.Format(PostFields.FileHeight, _index.ToString(CultureInfo.InvariantCulture), _uploadedFile.Index.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// <para>Gets stream to read content.</para>
        /// </summary>
        public Stream FileStream
        {
            // For a file stored on disk each read of this property opens a new read stream.
            get
            {
                return _file.InputStream;
            }
        }

        /// <summary>
        /// Writes the content to fileName through the wrapper; for a disk-backed file the source
        /// stays in place, while MoveTo relocates it and replaces any existing target.
        /// </summary>
        public void SaveAs(string fileName) {
            _file.SaveAs(fileName);
        }

        public void MoveTo(string fileName) {
            _file.MoveTo(fileName); 
        }

        /// <summary>
        /// <para>Gets file index.</para>
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
    }
}
