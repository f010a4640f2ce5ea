namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public partial interface ICanvas
    {
        /// <summary>
        /// Color management with the canvas's profiles; for preview when the flag is set.
        /// </summary>
        ColorManagement GetColorManagement(bool isPreview);
    }
}
