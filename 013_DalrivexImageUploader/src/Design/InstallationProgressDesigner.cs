namespace Dalrivex.ImageUploader.Design
{
    /// <summary>
    /// Provides the design-mode behavior of a <see cref="Dalrivex.ImageUploader.InstallationProgress"/> control.
    /// </summary>
    public class InstallationProgressDesigner : System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// Generates and returns markup to display at design time.
        /// </summary>
        /// <returns>Generated markup.</returns>
        public override string GetDesignTimeHtml()
        {
            // Shows a placeholder box instead of rendering the control at design time.
            return CreatePlaceHolderDesignTimeHtml();
        }

        /// <summary>
        /// Initializes the designer with the specified component. 
        /// </summary>
        /// <param name="component">The <see cref="System.ComponentModel.IComponent"/> to associate with the designer.</param>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            // Runs after base.Initialize so the component is attached before its localization
            // attribute is updated.
            base.Initialize(component);
            ((InstallationProgress)component).UpdateLocalizationAttribute();
        }
    }
}
