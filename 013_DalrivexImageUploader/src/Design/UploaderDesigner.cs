using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Globalization;
using System.Web;
using System.IO;
using System.Text;
#if !WEBCONTROL_80
using System.ComponentModel.Design;
#endif

namespace Dalrivex.ImageUploader.Design
{
	class UploaderDesigner : ControlDesigner
	{
#if !WEBCONTROL_80
		private DesignerActionListCollection _actionLists;
#endif
		public Uploader Control
		{
			get
			{
				return (Uploader)Component;
			}
		}

#if !WEBCONTROL_80
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					_actionLists.AddRange(base.ActionLists);
					_actionLists.Add(new UploaderActionList(this.Component, this));
				}
				return _actionLists;
			}
		}
#endif

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			((Uploader)component).UpdateLocalizationAttribute();
		}

		public override string GetDesignTimeHtml()
		{
			Uploader uploader = this.Component as Uploader;
			if (uploader == null)
			{
				return this.CreatePlaceHolderDesignTimeHtml();
			}
			else
			{
				CultureInfo inv = new CultureInfo("en-us", true);
				StringBuilder sb = new StringBuilder();
				
				using (StringWriter sw = new StringWriter(sb))
				{
					using (HtmlTextWriter writer = new HtmlTextWriter(sw))
					{
						writer.WriteBeginTag("div");
						writer.Write(" style=\"");
						writer.WriteStyleAttribute("display", "block");
						writer.WriteStyleAttribute("width", uploader.Width.ToString(inv));
						writer.WriteStyleAttribute("height", uploader.Height.ToString(inv));
						writer.WriteStyleAttribute("border", "1px solid #808080");
						writer.WriteStyleAttribute("padding", "4px");
						writer.WriteStyleAttribute("color", "#444444");
						writer.WriteStyleAttribute("font", "messagebox");
						writer.Write("\"");
						writer.Write('>');
						writer.WriteFullBeginTag("strong");
						writer.Write(typeof(Uploader).Name);
						writer.WriteEndTag("strong");
						writer.Write(" - ");
						writer.WriteEncodedText(uploader.ClientID);
						writer.WriteEndTag("div");
						writer.Close();
						return sb.ToString();
					}
				}
			}
		}

		public void UpdateComponent()
		{
			RaiseComponentChanged(null, null, null);
			UpdateDesignTimeHtml();
		}
	}
}
