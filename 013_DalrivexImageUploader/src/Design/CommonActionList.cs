#if !WEBCONTROL_80
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Web;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader.Design
{
	class CommonActionList : DesignerActionList
	{
		IComponent _component;
		ComponentDesigner _designer;

		public CommonActionList(IComponent component, ComponentDesigner designer)
			: base(component)
		{
			_designer = designer;
			_component = component;
		}

		public ComponentDesigner Designer
		{
			get { return _designer; }
		}

		protected DesignerActionItemCollection GetDalrivexSupportActionItems()
		{
			return new DesignerActionItemCollection()
			{
				new DesignerActionHeaderItem(Resources.Messages.DalrivexSupport, "DalrivexSupport"),
				new DesignerActionMethodItem(this, "OpenSupportHome", Resources.Messages.DalrivexSupportHome, "DalrivexSupport", Resources.Messages.DalrivexSupportHomeDescription),
				new DesignerActionMethodItem(this, "OpenOnlineHelp", Resources.Messages.DalrivexOnlineHelp, "DalrivexSupport", Resources.Messages.DalrivexOnlineHelpDescription),
				new DesignerActionMethodItem(this, "OpenForums", Resources.Messages.DalrivexForums, "DalrivexSupport", Resources.Messages.DalrivexForumsDescription)
			};
		}

		protected DesignerActionItemCollection GetVersionInfoActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			return items;
		}

		protected PropertyDescriptor GetPropertyByName(string propName)
		{
			PropertyDescriptor prop = TypeDescriptor.GetProperties(_component)[propName];
			if (prop == null)
				throw new ArgumentException("Matching uploader property not found!", propName);
			return prop;
		}

		protected void OpenSupportHome()
		{
			Process.Start(Resources.Messages.DalrivexSupportUrl);
		}

		protected void OpenOnlineHelp()
		{
			Process.Start(Resources.Messages.DalrivexOnlineHelpUrl);
		}

		protected void OpenForums()
		{
			Process.Start(Resources.Messages.DalrivexForumsUrl);
		}
	}
}
#endif
