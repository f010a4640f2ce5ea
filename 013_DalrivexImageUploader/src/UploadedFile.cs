/*
 * Defines the read-only view of one uploaded item: its source file metadata, the user's edits such
 * as angle, crop and description, its converted files and its owning package. Concrete subclasses
 * decide where each value comes from.
 */
using System;
using System.Drawing;

namespace Dalrivex.ImageUploader
{
	public abstract class UploadedFile
	{		
		public abstract int Angle { get; }

        public abstract ConvertedFileCollection ConvertedFiles { get; }

		public abstract Rectangle CropBounds { get; }

		public abstract string Description { get; }

		public abstract int Index { get; }

        public abstract Package Package { get; }

		public abstract string RelativePath { get; }

		public abstract DateTime SourceCreatedDateTime { get; }
		
		public abstract DateTime SourceCreatedDateTimeLocal { get; }

		public abstract int SourceHeight { get; }

		public abstract DateTime SourceLastModifiedDateTime { get; }

		public abstract DateTime SourceLastModifiedDateTimeLocal { get; }

		public abstract string SourceName { get; }

		public abstract int SourceSize { get; }

		public abstract int SourceWidth { get; }

        public abstract int HorizontalResolution { get; }

        public abstract int VerticalResolution { get; }

        public abstract string Tag { get; }
	}
}
