namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// A surface of layers of vector objects with the color profiles used to show and render
    /// them. The drawing members live in ICanvas.Drawing.cs.
    /// </summary>
    public partial interface ICanvas
    {
        LayerCollection Layers { get; }

        string GrayscaleColorProfileFileName { get; set; }

        string RgbColorProfileFileName { get; set; }

        string CmykColorProfileFileName { get; set; }

        /// <summary>
        /// Horizontal screen resolution used to measure objects for display.
        /// </summary>
        float ScreenXDpi { get; }

        /// <summary>
        /// Longest JSON string the canvas serializers accept.
        /// </summary>
        int MaxJsonLength { get; }
    }
}
