/*
 * Holds five string properties and two bool flags, each a plain get/set over a private field
 * tagged with a ClientMethod name. The strings take LocDefaultValue keys prefixed "paneItem_",
 * while the flags have literal defaults. ParseChildren(true) and PersistChildren(false) make
 * ASP.NET read nested markup inside the tag as property values rather than as child controls. The
 * TypeConverter and designer attributes are the same ones the sibling option classes use.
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
	public class PaneItem
	{
		#region Fields

			private string _DescriptionEditorIconTooltip;
			/// <summary>
			/// This flag starts true, and its DefaultValue(true) must agree; the other flag relies
			/// on the bool default of false, which equals its DefaultValue(false), so neither looks
			/// edited on a fresh object.
			/// </summary>
			private bool _EnableDisproportionalExifThumbnails = true;
			private string _ImageTooltip;
			private string _ItemTooltip;
			private string _RemovalIconTooltip;
			private string _RotationIconTooltip;
			private bool _ToolbarAlwaysVisible;

		#endregion

		#region Public Properties

			/// <summary>
			/// The LocDefaultValue key is "paneItem_" followed by the ClientMethod name, the same
			/// pattern every string property in this class follows.
			/// </summary>
			[
			ClientMethod("descriptionEditorIconTooltip", ClientMethodTypes.JsString),
			LocDefaultValue("paneItem_descriptionEditorIconTooltip"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string DescriptionEditorIconTooltip 
			{
				get { return this._DescriptionEditorIconTooltip; }
				set { this._DescriptionEditorIconTooltip = value;	}
			}

			/// <summary>
			/// Bool properties use the JsBool tag, unlike the string properties around them, which
			/// use JsString.
			/// </summary>
			[
			ClientMethod("enableDisproportionalExifThumbnails", ClientMethodTypes.JsBool),
			System.ComponentModel.DefaultValue(true),
			System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public bool EnableDisproportionalExifThumbnails 
			{
				get { return this._EnableDisproportionalExifThumbnails; }
				set { this._EnableDisproportionalExifThumbnails = value;}
			}

			[
			ClientMethod("imageTooltip", ClientMethodTypes.JsString),
			LocDefaultValue("paneItem_imageTooltip"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ImageTooltip 
			{
				get { return this._ImageTooltip; }
				set { this._ImageTooltip = value;	}
			}

			[
			ClientMethod("itemTooltip", ClientMethodTypes.JsString),
			LocDefaultValue("paneItem_itemTooltip"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string ItemTooltip 
			{
				get { return this._ItemTooltip; }
				set { this._ItemTooltip = value;	}
			}

			[
			ClientMethod("removalIconTooltip", ClientMethodTypes.JsString),
			LocDefaultValue("paneItem_removalIconTooltip"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string RemovalIconTooltip 
			{
				get { return this._RemovalIconTooltip; }
				set { this._RemovalIconTooltip = value;	}
			}

			[
			ClientMethod("rotationIconTooltip", ClientMethodTypes.JsString),
			LocDefaultValue("paneItem_rotationIconTooltip"),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public string RotationIconTooltip 
			{
				get { return this._RotationIconTooltip; }
				set { this._RotationIconTooltip = value;	}
			}

			[
			ClientMethod("toolbarAlwaysVisible", ClientMethodTypes.JsBool),
			System.ComponentModel.DefaultValue(false),
			NotifyParentProperty(true), System.ComponentModel.Browsable(true)
			]
			public bool ToolbarAlwaysVisible 
			{
				get { return this._ToolbarAlwaysVisible; }
				set { this._ToolbarAlwaysVisible = value; }
			}

		#endregion

		/// <summary>
		/// The internal constructor does no work, so instances start from the field initializers,
		/// with every string null and the two flags at true and false.
		/// </summary>
		internal PaneItem()
		{
		}
	}
}
