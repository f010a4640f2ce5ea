/*
 * Holds the uploader's file limits: a filter list, file counts, sizes and image dimensions.
 * Through ClientMethod, each integer is tagged JsNumber and FileFilters JsArray, and every field
 * initializer matches its DefaultValue attribute. The setters store any value as given, so a
 * minimum above its maximum, or a negative limit, is kept unchanged.
 */
using System.ComponentModel;

namespace Dalrivex.Uploader
{
	[TypeConverter(typeof(Dalrivex.Uploader.Design.EmptyStringExpandableObjectConverter))]
	public class Restrictions
	{
		/// <summary>
		/// Array text rather than a list object; '[]' holds no entries, and any replacement is
		/// stored as given without parsing.
		/// </summary>
		private string _FileFilters = "[]";
		/// <summary>
		/// All limits are int, so none can exceed int.MaxValue (2147483647); the maximums start at
		/// 0.
		/// </summary>
		private int _MaxFileCount;
		private int _MaxFileSize;
		private int _MaxImageHeight;
		private int _MaxImageWidth;
		private int _MaxTotalSize;
		/// <summary>
		/// The only limit initialized to a nonzero value, matching DefaultValue(1).
		/// </summary>
		private int _MinFileCount = 1;
		private int _MinFileSize;
		private int _MinImageHeight;
		private int _MinImageWidth;

		/// <summary>
		/// Internal constructor: instances come only from code inside this assembly.
		/// </summary>
		internal Restrictions()
		{
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue("[]")]
		[ClientMethod("fileFilters", ClientMethodTypes.JsArray)]
		public string FileFilters
		{
			get { return _FileFilters; }
			set { _FileFilters = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("maxFileCount", ClientMethodTypes.JsNumber)]
		public int MaxFileCount
		{
			get { return _MaxFileCount; }
			set { _MaxFileCount = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("maxFileSize", ClientMethodTypes.JsNumber)]
		public int MaxFileSize
		{
			get { return _MaxFileSize; }
			set { _MaxFileSize = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("maxImageHeight", ClientMethodTypes.JsNumber)]
		public int MaxImageHeight
		{
			get { return _MaxImageHeight; }
			set { _MaxImageHeight = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("maxImageWidth", ClientMethodTypes.JsNumber)]
		public int MaxImageWidth
		{
			get { return _MaxImageWidth; }
			set { _MaxImageWidth = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("maxTotalSize", ClientMethodTypes.JsNumber)]
		public int MaxTotalSize
		{
			get { return _MaxTotalSize; }
			set { _MaxTotalSize = value; }
		}

		/// <summary>
		/// Setting this to 0 or below is accepted; nothing here compares it with MaxFileCount.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(1)]
		[ClientMethod("minFileCount", ClientMethodTypes.JsNumber)]
		public int MinFileCount
		{
			get { return _MinFileCount; }
			set { _MinFileCount = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("minFileSize", ClientMethodTypes.JsNumber)]
		public int MinFileSize
		{
			get { return _MinFileSize; }
			set { _MinFileSize = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("minImageHeight", ClientMethodTypes.JsNumber)]
		public int MinImageHeight
		{
			get { return _MinImageHeight; }
			set { _MinImageHeight = value; }
		}

		[NotifyParentProperty(true)]
		[Browsable(true)]
		[DefaultValue(0)]
		[ClientMethod("minImageWidth", ClientMethodTypes.JsNumber)]
		public int MinImageWidth
		{
			get { return _MinImageWidth; }
			set { _MinImageWidth = value; }
		}
	}
}
