/*
 * Base smart-tag action list for the design surface: it keeps the designed component and its
 * designer, builds a group of support items whose method items invoke the protected Open methods
 * by name, and offers a property lookup that derived lists use to change the component's
 * properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using Dalrivex.ImageUploaderFlash.Resources;

namespace Dalrivex.ImageUploaderFlash.Design
{
    /// <summary>
    /// Provides a list of smart tasks for controls that include properties
    /// for default Dalrivex exceptions in the Visual Studio .NET development
    /// environment.  
    /// </summary>
    internal class CommonActionList : DesignerActionList
    {
        private IComponent _component;
        private ComponentDesigner _designer;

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

        /// <summary>
        /// Returns the action items that contain links to Dalrivex support.
        /// </summary>
        /// <returns></returns>
        protected DesignerActionItemCollection GetDalrivexSupportActionItems()
        {
            // Each DesignerActionMethodItem refers to its method by its string name, so renaming
            // OpenSupportHome, OpenOnlineHelp or OpenForums requires changing these strings too;
            // all four items share one category so they are grouped under the header.
            return new DesignerActionItemCollection
            {
                new DesignerActionHeaderItem(Resources.Messages.DalrivexSupport, "DalrivexSupport"),
                new DesignerActionMethodItem(this, "OpenSupportHome", Resources.Messages.DalrivexSupportHome, "DalrivexSupport", Resources.Messages.DalrivexSupportHomeDescription),
                new DesignerActionMethodItem(this, "OpenOnlineHelp", Resources.Messages.DalrivexOnlineHelp, "DalrivexSupport", Resources.Messages.DalrivexOnlineHelpDescription),
                new DesignerActionMethodItem(this, "OpenForums", Resources.Messages.DalrivexForums, "DalrivexSupport", Resources.Messages.DalrivexForumsDescription)
            };
        }

        /// <summary>
        /// Returns the action items that contain version info.
        /// </summary>
        /// <returns></returns>
        protected DesignerActionItemCollection GetVersionInfoActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            return items;
        }


        /// <summary>
        /// Setting values through the returned PropertyDescriptor rather than the property itself
        /// lets the design host record the change; an unknown name throws ArgumentException with
        /// the name as the parameter name.
        /// </summary>
        protected PropertyDescriptor GetPropertyByName(String propName)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(_component)[propName];
            if (prop == null)
                throw new ArgumentException("Matching uploader property not found!", propName);

            return prop;
        }

        /// <summary>
        /// Opens the address stored in the resources with the shell's default handler.
        /// </summary>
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
