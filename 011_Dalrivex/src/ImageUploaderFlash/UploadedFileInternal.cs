namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// One item of a package; its converted files are the posted or cached files named
    /// "File&lt;n&gt;_&lt;index&gt;".
    /// </summary>
    internal class UploadedFileInternal : UploadedFile
    {
        private Package _package;
        private int _index;
        private Dictionary<string, FileWrapper> _uploadedFiles;
        private ConvertedFileCollection _convertedFiles;

        internal UploadedFileInternal(Package package, int index, Dictionary<string, FileWrapper> uploadedFiles)
        {
            if (package == null)
                throw new ArgumentNullException("package");
            if (index < 0)
                throw new ArgumentException("index");

            _package = package;
            _index = index;
            _uploadedFiles = uploadedFiles;
        }

        /// <summary>
        /// n becomes the converted file's index. A null file map gives an empty collection.
        /// </summary>
        private void InitFileCollection()
        {
            _convertedFiles = new ConvertedFileCollection();

            if (_uploadedFiles == null)
                return;

            Regex rg = new Regex(string.Format("^File(\\d+)_{0}$", _index.ToString(CultureInfo.InvariantCulture)), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            foreach (KeyValuePair<string, FileWrapper> kv in _uploadedFiles)
            {
                Match m = rg.Match(kv.Key);
                if (m.Success)
                {
                    int fileIndex = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    _convertedFiles.Add(fileIndex, kv.Key, new ConvertedFile(this, fileIndex, kv.Value));
                }
            }
        }

        public override int Index
        {
            get { return _index; }
        }

        public override ConvertedFileCollection ConvertedFiles
        {
            get
            {
                if (_convertedFiles == null)
                    InitFileCollection();
                return _convertedFiles;
            }
        }

        public override Package Package
        {
            get { return _package; }
        }
    }
}
