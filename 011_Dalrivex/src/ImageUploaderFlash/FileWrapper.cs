/*
 * Gives posted uploads and files already on disk one interface for length, reading, saving and
 * moving; each constructor sets exactly one of the two fields and every member branches on which
 * one is present.
 */
using System;
using System.IO;
using System.Web;

namespace Dalrivex.ImageUploaderFlash
{
    //Wrapper for files in a different MoveTo, SaveAs implementations
    internal class FileWrapper
    {
        private HttpPostedFile _httpPostedFile;
        private FileInfo _fileInfo;

        internal FileWrapper(HttpPostedFile file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            _httpPostedFile = file;
        }

        internal FileWrapper(FileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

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
                else
                {
                    return (int)_fileInfo.Length;
                }
            }
        }

        /// <summary>
        /// For a disk file each access opens a new FileStream that the caller must close.
        /// </summary>
        public Stream InputStream
        {
            get
            {
                if (_httpPostedFile != null)
                {
                    return _httpPostedFile.InputStream;
                }
                else
                {
                    return _fileInfo.OpenRead();
                }
            }
        }

        public void SaveAs(String filename) {
            if (_httpPostedFile != null)
            {
                _httpPostedFile.SaveAs(filename);
            }
            else if(_fileInfo != null)
            {
                // Copies with overwrite, leaving the source file where it is.
                _fileInfo.CopyTo(filename, true);
            }
            else
            {
                throw new InvalidOperationException("Can not save file. File is null.");
            }
        }

        public void MoveTo(String filename)
        {
            if (_httpPostedFile != null)
            {
                // For a posted file moving is the same as SaveAs: the content is written to the
                // target.
                _httpPostedFile.SaveAs(filename);
            }
            else if (_fileInfo != null)
            {
                // FileInfo.MoveTo fails when the target exists, so an existing file there is
                // deleted first; afterwards the FileInfo refers to the new location.
                if (File.Exists(filename)) {
                    File.Delete(filename);
                }

                _fileInfo.MoveTo(filename);
            }
            else
            {
                throw new InvalidOperationException("Can not move file. File is null.");
            }
        }
    }
}
