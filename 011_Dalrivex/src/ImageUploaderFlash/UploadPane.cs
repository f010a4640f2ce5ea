/*
 * Holds two text strings and six pane settings: five integers with literal defaults and a
 * PaneViewMode value. Text properties use LocDefaultValue keys prefixed "uploadPane_", while each
 * integer repeats its field initializer in DefaultValue. ParseChildren(true) and
 * PersistChildren(false) make ASP.NET read nested markup as property values, and the internal
 * constructor limits creation to this assembly.
 */
using Dalrivex.ImageUploaderFlash.Design;
using Dalrivex.ImageUploaderFlash.Resources;
using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
	[
	System.ComponentModel.TypeConverter(typeof(ImageUploader.Design.EmptyStringExpandableObjectConverter)),
	ParseChildren(true), 
	PersistChildren(false)
	]
	public class UploadPane
	{
		#region Fields

			private string _AddFilesButtonText;
			private string _DropFilesHereText;
			/// <summary>
			/// The integer initializers, 20, 100, 115, 315 and 210, each match the DefaultValue on
			/// their property; changing one side alone would make the designer treat the start
			/// value as edited.
			/// </summary>
			private int _IconSize = 20;
			private PaneViewMode _ViewMode;
			private int _TilePreviewSize = 100;
			private int _ThumbnailPreviewSize = 115;
			private int _TileItemWidth = 315;
			private int _IconItemWidth = 210;

		#endregion

		#region Public Properties

			[
			ClientMethod("addFilesButtonText", ClientMethodTypes.JsString),
			LocDefaultValue("uploadPane_addFilesButtonText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string AddFilesButtonText 
			{
				get { return this._AddFilesButtonText; }
				set { this._AddFilesButtonText = value;	}
			}

			[
			ClientMethod("dropFilesHereText", ClientMethodTypes.JsString),
			LocDefaultValue("uploadPane_dropFilesHereText"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string DropFilesHereText 
			{
				get { return this._DropFilesHereText; }
				set { this._DropFilesHereText = value;	}
			}

			/// <summary>
			/// The integer properties use the JsNumber tag, while ViewMode, an enum, is tagged
			/// JsString.
			/// </summary>
			[
			ClientMethod("iconSize", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(20),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int IconSize
			{
				get { return this._IconSize; }
				set { this._IconSize = value; }
			}

			[
			ClientMethod("viewMode", ClientMethodTypes.JsString),
			System.ComponentModel.DefaultValue(PaneViewMode.Tiles),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public PaneViewMode ViewMode
			{
				get { return this._ViewMode; }
				set { this._ViewMode = value; }
			}

			[
			ClientMethod("tilePreviewSize", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(100),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int TilePreviewSize
			{
				get { return this._TilePreviewSize; }
				set { this._TilePreviewSize = value; }
			}

			[
			ClientMethod("thumbnailPreviewSize", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(115),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int ThumbnailPreviewSize
			{
				get { return this._ThumbnailPreviewSize; }
				set { this._ThumbnailPreviewSize = value; }
			}

			/// <summary>
			/// Setters accept any int, including zero or negative sizes, with no range check in
			/// this class.
			/// </summary>
			[
			ClientMethod("tileItemWidth", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(315),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int TileItemWidth
			{
				get { return this._TileItemWidth; }
				set { this._TileItemWidth = value; }
			}

			[
			ClientMethod("iconItemWidth", ClientMethodTypes.JsNumber),
			System.ComponentModel.DefaultValue(210),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public int IconItemWidth
			{
				get { return this._IconItemWidth; }
				set { this._IconItemWidth = value; }
			}

		#endregion

		/// <summary>
		/// Being internal and empty, the constructor only lets this assembly create the object,
		/// which starts from the field initializers.
		/// </summary>
		internal UploadPane()
		{
		}

	}
}
