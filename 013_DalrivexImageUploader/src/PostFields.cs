using System;
using System.IO;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Names of posted form fields. {0} is the file index in the package, and in File fields {0} is
	/// the converter index while {1} is the file index. For example, File1Name_0 is the first
	/// converter's output name for file 0.
	/// </summary>
	public static class PostFields
	{
		public static readonly string RequestCount = "RequestCount";
		public static readonly string PackageIndex = "PackageIndex";
		public static readonly string PackageCount = "PackageCount";
		public static readonly string PackageGuid = "PackageGuid";
		public static readonly string PackageFileCount = "PackageFileCount";
		public static readonly string SourceName = "SourceName_{0}";
		public static readonly string SourceSize = "SourceSize_{0}";
		public static readonly string SourceCreatedDateTime = "SourceCreatedDateTime_{0}";
		public static readonly string SourceLastModifiedDateTime = "SourceLastModifiedDateTime_{0}";
		public static readonly string SourceCreatedDateTimeLocal = "SourceCreatedDateTimeLocal_{0}";
		public static readonly string SourceLastModifiedDateTimeLocal = "SourceLastModifiedDateTimeLocal_{0}";
		public static readonly string SourceWidth = "SourceWidth_{0}";
		public static readonly string SourceHeight = "SourceHeight_{0}";
		public static readonly string HorizontalResolution = "HorizontalResolution_{0}";
		public static readonly string VerticalResolution = "VerticalResolution_{0}";
		public static readonly string CropBounds = "CropBounds_{0}";
		public static readonly string File = "File{0}_{1}";
		public static readonly string FileMode = "File{0}Mode_{1}";
		public static readonly string FileName = "File{0}Name_{1}";
		public static readonly string FileSize = "File{0}Size_{1}";
		public static readonly string FileWidth = "File{0}Width_{1}";
		public static readonly string FileHeight = "File{0}Height_{1}";
		public static readonly string FileHashCodeMd5 = "File{0}HashCodeMD5_{1}";
		public static readonly string Angle = "Angle_{0}";
		public static readonly string Description = "Description_{0}";
		public static readonly string Tag = "Tag_{0}";
		public static readonly string PackageComplete = "PackageComplete";
		public static readonly string FileChunkCount = "File{0}ChunkCount_{1}";
		public static readonly string FileChunkIndex = "File{0}ChunkIndex_{1}";
		public static readonly string RequestComplete = "RequestComplete";

		/// <summary>
		/// Dates are posted as, for example, 2010:03:15 14:05:00. Parsing uses the invariant
		/// culture.
		/// </summary>
		internal static readonly string DateTimeFormat = "yyyy:MM:dd HH:mm:ss";

		/// <summary>
		/// Matches names treated as standard fields, case-insensitively. Names not matched here are
		/// the other posted fields.
		/// </summary>
		internal static readonly Regex StandardFieldsRg = new Regex(@"^(((Package(Index|Count|Guid|FileCount|Complete)))|(Source(CreatedDateTime|LastModifiedDateTime|CreatedDateTimeLocal|LastModifiedDateTimeLocal)_\d+)|(Source(Name|Size|Width|Height|XResolution|YResolution)_\d+)|(File\d+(Mode|Name|Size|Width|Height)_\d+)|Angle_\d+|Description_\d+|(File\d+Chunk(Count|Index)_\d+))$",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
		/// <summary>
		/// Captures the converter index and the file index of an uploaded file field, for example
		/// File2_5.
		/// </summary>
		internal static readonly Regex FileRg = new Regex(@"^File(\d+)_(\d+)$", RegexOptions.IgnoreCase);

		public static string GetStringValue(NameValueCollection fields, string name)
		{
			return fields[name];
		}

		/// <summary>
		/// A missing or unparsable value yields 0, so 0 cannot be told apart from absent.
		/// </summary>
		public static int GetIntValue(NameValueCollection fields, string name)
		{
			int result = 0;
			if (fields[name] != null)
				Int32.TryParse(fields[name], out result);
			return result;
		}

		/// <summary>
		/// A missing or malformed value yields default(DateTime) rather than throwing.
		/// </summary>
		public static DateTime GetDateTimeValue(NameValueCollection fields, string name)
		{
			DateTime result;
			if (fields[name] != null && DateTime.TryParseExact(fields[name], DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
				return result;
			return new DateTime();
		}
	}
}
