using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Windows.Forms.Design;

using Dalrivex.ImageUploaderFlash.Resources.Design;

namespace Dalrivex.ImageUploaderFlash.Design
{
    /// <summary>
    /// Provides custom designer functionality for the ImageUploader design-time visual representation.
    /// </summary>
    internal class ImageUploaderFlashDesigner: System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// Gets the control that is being designed.
        /// </summary>
        public ImageUploaderFlash Control
        {
            get
            {
                return (ImageUploaderFlash)this.Component;
            }
        }

        private DesignerActionListCollection _actionLists;

        /// <summary>
        /// Returns the collection of DesignerActionList objects for the ImageUploaderFlash object. 
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Built on first access so the base lists come first and the uploader's tasks are
                // appended after them.
                if (_actionLists == null)
                {
                    _actionLists = new DesignerActionListCollection();
                    _actionLists.AddRange(base.ActionLists);

                    _actionLists.Add(new ImageUploaderFlashActionList(this.Component, this));
                }

                return _actionLists;
            }
        }

        /// <summary>
        /// Initializes the designer and sets properties before the control shows up on form.Show. 
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            ((ImageUploaderFlash)component).UpdateLocalizationAttribute();
        }
        
        /// <summary>
        /// Returns the HTML markup that is used to represent the control at design time.
        /// </summary>
        /// <remarks>
        /// This method returns html markup including css.
        /// </remarks>
        public override String GetDesignTimeHtml()
        {
            UploaderDesignRenderer renderer = new UploaderDesignRenderer(this.Control);

            return renderer.GetDesignTimeHtml();
        }

        public void UpdateComponent()
        {
            // Null arguments report a change to the whole component rather than to one member.
            RaiseComponentChanged(null, null, null);
            UpdateDesignTimeHtml();
        }
        
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This only forwards to the base implementation.
        /// </summary>
        public override void OnComponentChanged(Object sender, ComponentChangedEventArgs ce)
        {
            base.OnComponentChanged(sender, ce);
        }

        public override void OnComponentChanging(Object sender, ComponentChangingEventArgs ce)
        {
            base.OnComponentChanging(sender, ce);
        }
    }
}
