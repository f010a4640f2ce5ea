/*
 * Lets upload code treat an HTTP posted file and a file already on disk the same way. Each
 * constructor sets exactly one of the two fields and leaves the other null, and every member tries
 * the posted file first, then the disk file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Wraps either a posted file or a file on disk.
    /// </summary>
    internal class FileWrapper
    {
        private HttpPostedFile _httpPostedFile;
        private FileInfo _fileInfo;

        internal FileWrapper(HttpPostedFile file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            _httpPostedFile = file;
        }

        /// <summary>
        /// This is the disk-backed variant, so the members below take their FileInfo branch.
        /// </summary>
        internal FileWrapper(FileInfo file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            _fileInfo = file;
        }

        public int ContentLength
        {
            get
            {
                if (_httpPostedFile != null)
                {
                    return _httpPostedFile.ContentLength;
                }
                return (int)_fileInfo.Length;
            }
        }

        public Stream InputStream
        {
            get
            {
                if (_httpPostedFile != null)
                {
                    return _httpPostedFile.InputStream;
                }
                // Opens a new read stream on each access; the caller owns it and should dispose
                // it.
                return _fileInfo.OpenRead();
            }
        }

        public void SaveAs(string filename)
        {
            if (_httpPostedFile != null)
            {
                _httpPostedFile.SaveAs(filename);
                return;
            }

            if (_fileInfo != null)
            {
                // Passing true lets the copy overwrite a file already at the destination.
                _fileInfo.CopyTo(filename, true);
                return;
            }

            throw new InvalidOperationException("Can not save file. File is null.");
        }

        public void MoveTo(string filename)
        {
            if (_httpPostedFile != null)
            {
                // A posted file can only be written out, so moving it is the same as saving it.
                _httpPostedFile.SaveAs(filename);
                return;
            }

            if (_fileInfo != null)
            {
                // FileInfo.MoveTo fails when the target exists, so an existing file is deleted
                // first to overwrite it as SaveAs does.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                _fileInfo.MoveTo(filename);
                return;
            }

            throw new InvalidOperationException("Can not move file. File is null.");
        }
    }
}
