/*
 * Supplies one uploaded item's metadata and converted files by reading a package's posted fields
 * and its file map. Each scalar property looks up, on every access, a field whose name is built
 * from a PostFields template and the item's index. Only the converted-file collection and the crop
 * rectangle are kept, and both are built on first use. The converted files come from the package's
 * file dictionary, filtered to keys that end in this item's index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Dalrivex.ImageUploader
{
    internal class UploadedFileInternal: UploadedFile
	{
        private Package _package;
        private int _index;
		/// <summary>
		/// Package files keyed by stored file name. This may be null, which yields an empty
		/// ConvertedFiles collection.
		/// </summary>
		private Dictionary<string, FileWrapper> _uploadedFiles;
		private ConvertedFileCollection _convertedFiles;
		/// <summary>
		/// Stays null until CropBounds is first read.
		/// </summary>
		private Rectangle? _cropBounds = null;

        /// <summary>
        /// Rejects a null package or a negative index. uploadedFiles is kept as given, and null is
        /// allowed.
        /// </summary>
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
        /// Builds the collection from keys of the form File&lt;n&gt;_&lt;index&gt;, matched without
        /// regard to case. For index 2, 'File1_2' gives converted file 1. 'File1_20', 'post' and
        /// 'requests.dat' do not match, because the pattern is anchored at both ends.
        /// </summary>
        private void InitFileCollection()
        {
            this._convertedFiles = new ConvertedFileCollection();

            if (this._uploadedFiles == null)
                return;

            Regex rg = new Regex(string.Format("^File(\\d+)_{0}$", _index.ToString(CultureInfo.InvariantCulture)), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );            
            foreach(KeyValuePair<string, FileWrapper> kv in _uploadedFiles)
            {
                string fileWrapperKey = kv.Key;
                Match m = rg.Match(fileWrapperKey);
                if (m.Success)
                {
                    int fileIndex = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    ConvertedFile convertedFile = new ConvertedFile(this, fileIndex, kv.Value);
                    _convertedFiles.Add(fileIndex, fileWrapperKey, convertedFile);
                }
            }
        }
        
        public override int Index
		{
            get { return _index; }
		}

		/// <summary>
		/// Built on first read and reused afterwards.
		/// </summary>
		public override ConvertedFileCollection ConvertedFiles
		{
            get 
            {
                if (_convertedFiles == null)
                    InitFileCollection();

                return this._convertedFiles; 
            }
		}

		
		public override Package Package
		{
            get { return _package; }
		}

		/// <summary>
		/// The field may hold a relative path, and only its last segment is returned; for example,
		/// 'photos\a.jpg' gives 'a.jpg'. Null or empty values are passed through unchanged.
		/// </summary>
		public override string SourceName
		{
			get 
            {
                string fullName = PostFields.GetStringValue(_package.PackageFields, string.Format(PostFields.SourceName, _index.ToString(CultureInfo.InvariantCulture)));
                if (string.IsNullOrEmpty(fullName))
                    return fullName;
                return Path.GetFileName(fullName);
            }
		}

		/// <summary>
		/// Like the other scalar getters, this formats the field name with the invariant-culture
		/// index, so the name matches whatever the server culture is, and leaves the conversion to
		/// PostFields.
		/// </summary>
		public override int SourceSize
		{
            get { return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.SourceSize, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override DateTime SourceCreatedDateTime
		{
            get { return PostFields.GetDateTimeValue(_package.PackageFields, string.Format(PostFields.SourceCreatedDateTime, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override DateTime SourceLastModifiedDateTime
		{
			get { return PostFields.GetDateTimeValue(_package.PackageFields, string.Format(PostFields.SourceLastModifiedDateTime, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override DateTime SourceCreatedDateTimeLocal
		{
			get { return PostFields.GetDateTimeValue(_package.PackageFields, string.Format(PostFields.SourceCreatedDateTimeLocal, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override DateTime SourceLastModifiedDateTimeLocal
		{
			get { return PostFields.GetDateTimeValue(_package.PackageFields, string.Format(PostFields.SourceLastModifiedDateTimeLocal, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override int SourceWidth
		{
			get { return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.SourceWidth, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override int SourceHeight
		{
			get { return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.SourceHeight, _index.ToString(CultureInfo.InvariantCulture))); }
		}

        public override int HorizontalResolution
        {
            get { return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.HorizontalResolution, _index.ToString(CultureInfo.InvariantCulture))); }
        }

        public override int VerticalResolution
        {
            get { return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.VerticalResolution, _index.ToString(CultureInfo.InvariantCulture))); }
        }

		public override int Angle
		{
			get {	return PostFields.GetIntValue(_package.PackageFields, string.Format(PostFields.Angle, _index.ToString(CultureInfo.InvariantCulture))); }
		}

		public override string Description
		{
            get { return PostFields.GetStringValue(_package.PackageFields, string.Format(PostFields.Description, _index.ToString(CultureInfo.InvariantCulture))); }
		}

        public override string Tag
        {
            get { return PostFields.GetStringValue(_package.PackageFields, string.Format(PostFields.Tag, _index.ToString(CultureInfo.InvariantCulture))); }
        }

		/// <summary>
		/// Uses the same field as SourceName but keeps the folder part: 'photos\a.jpg' gives
		/// 'photos', and a bare 'a.jpg' gives an empty string.
		/// </summary>
		public override string RelativePath
		{
            get 
            {
                string fullName = PostFields.GetStringValue(_package.PackageFields, string.Format(PostFields.SourceName, _index.ToString(CultureInfo.InvariantCulture))); 
                if (string.IsNullOrEmpty(fullName))
                    return fullName;
                return Path.GetDirectoryName(fullName);
            }
		}

		/// <summary>
		/// Parsed once, then cached. An empty or missing field yields Rectangle.Empty. Otherwise
		/// RectangleConverter reads the invariant form of four comma-separated integers; for
		/// example, '10, 20, 100, 50' gives x 10, y 20, width 100 and height 50.
		/// </summary>
		public override Rectangle CropBounds
		{
			get
            {
                if (!_cropBounds.HasValue)
                {
                    string _cropBoundsString = PostFields.GetStringValue(_package.PackageFields, string.Format(PostFields.CropBounds, _index.ToString(CultureInfo.InvariantCulture)));
                    if (string.IsNullOrEmpty(_cropBoundsString))
                        _cropBounds = Rectangle.Empty;
                    else                    
                        _cropBounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(_cropBoundsString);
                }

                return _cropBounds.Value;           
            }
		}
	}
}
