/*
 * Supplies the uploader's smart-tag panel: the item list is built on first request and cached, and
 * its property items bind by name to this class's LocalizationLanguage, ViewMode and LicenseKey
 * properties, which read from and write to the designed uploader. Licensing links and the
 * inherited support items are appended after the property items.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms.Design;

using Dalrivex.ImageUploaderFlash.Resources;

namespace Dalrivex.ImageUploaderFlash.Design
{
    /// <summary>
    /// Provides a list of smart tasks for a ImageUploader that include properties
    /// for ImageUploader licensing in the Visual Studio .NET development
    /// environment.
    /// </summary>
    internal class ImageUploaderFlashActionList : CommonActionList
    {
        private DesignerActionItemCollection _items;
        private ImageUploaderFlash _uploader;

        public ImageUploaderFlashActionList(IComponent component, ImageUploaderFlashDesigner designer)
            : base(component, designer)
        {
            this._uploader = component as ImageUploaderFlash;
        }

        protected ImageUploaderFlash Uploader
        {
            get { return _uploader; }
        }

        /// <summary>
        /// The items are created once per action list, so later calls return the same collection,
        /// including the inherited support and version groups.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            if (_items == null)
            {
                _items = new DesignerActionItemCollection();

                // The first argument of each DesignerActionPropertyItem must match a public
                // property of this class, not of the uploader; here LocalizationLanguage stands in
                // for the uploader's Language.
                _items.Add(new DesignerActionPropertyItem("LocalizationLanguage", Resources.Messages.LocalizeControl, "Localization"));
                _items.Add(new DesignerActionPropertyItem("ViewMode", Resources.Messages.ViewMode, "ViewMode"));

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

        public Language LocalizationLanguage {
            get
            {
                return Uploader.Language;
            }
            set
            {
                // Writing through the descriptor instead of assigning Uploader.Language lets the
                // designer register the change.
                PropertyDescriptor descr = GetPropertyByName("Language");
                descr.SetValue(Uploader, value);
            }
        }

        public PaneViewMode ViewMode
        {
            get
            {
                return Uploader.UploadPane.ViewMode;
            }
            // ViewMode lives on UploadPane, so the descriptor comes from that object;
            // UpdateComponent then raises a change and redraws, since the design-time markup is
            // chosen by view mode.
            set
            {
                PropertyDescriptor descr = TypeDescriptor.GetProperties(Uploader.UploadPane)["ViewMode"];
                descr.SetValue(Uploader.UploadPane, value);
                ((ImageUploaderFlashDesigner)Designer).UpdateComponent();
            }
        }

        public string LicenseKey {
            get
            {
                return Uploader.LicenseKey;
            }
            set
            {
                PropertyDescriptor descr = GetPropertyByName("LicenseKey");
                descr.SetValue(Uploader, value);
            }
        }

        /// <summary>
        /// Opens the licensing address stored in the resources with the default handler.
        /// </summary>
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
