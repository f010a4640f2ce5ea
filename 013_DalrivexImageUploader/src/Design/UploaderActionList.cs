#if !WEBCONTROL_80
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader.Design
{
	class UploaderActionList : CommonActionList
	{
		private DesignerActionItemCollection _items;
		private Uploader _uploader;		

		public UploaderActionList(IComponent component, UploaderDesigner designer)
			: base(component, designer)
		{
			_uploader = component as Uploader;
		}

		protected Uploader Uploader
		{
			get { return _uploader; }
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			if (_items == null)
			{
				_items = new DesignerActionItemCollection();

				_items.Add(new DesignerActionPropertyItem("LocalizationLanguage", Resources.Messages.LocalizeControl, "Localization"));

				_items.Add(new DesignerActionHeaderItem(Resources.Messages.Licensing, "LicenseKey"));
				_items.Add(new DesignerActionPropertyItem("LicenseKey", Resources.Messages.LicenseKeys, "LicenseKey"));
				_items.Add(new DesignerActionMethodItem(this, "OpenTrialLicenseKey", Resources.Messages.RequestTrialLicenseKeys, "LicenseKey"));
				_items.Add(new DesignerActionMethodItem(this, "OpenFullLicenseKey", Resources.Messages.ObtainFullLicenseKeys, "LicenseKey"));

				foreach (DesignerActionItem item in GetDalrivexSupportActionItems())
					_items.Add(item);

				foreach (DesignerActionItem item in GetVersionInfoActionItems())
					_items.Add(item);
			}

			return _items;
		}

		public Language LocalizationLanguage
		{
			get
			{
				return Uploader.Language;
			}
			set
			{
				PropertyDescriptor prop = GetPropertyByName("Language");
				
				prop.SetValue(Uploader, value);
			}
		}

		public string LicenseKey
		{
			get
			{
				return Uploader.LicenseKey;
			}
			set
			{
				PropertyDescriptor prop = GetPropertyByName("LicenseKey");
				prop.SetValue(Uploader, value);
			}
		}
		protected void OpenTrialLicenseKey()
		{
			Process.Start(Resources.Messages.RequestTrialLicenseKeysUrl);
		}

		protected void OpenFullLicenseKey()
		{
			Process.Start(Resources.Messages.ObtainFullLicenseKeysUrl);
		}
	}
}
#endif
