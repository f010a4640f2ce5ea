namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Canvas held in memory without a page: layers, color profiles and screen resolution.
    /// </summary>
    public partial class CanvasSlim : ICanvas
    {
        public CanvasSlim()
        {
            Layers = new LayerCollection(this);
            ScreenXDpi = 72f;
            MaxJsonLength = 2097152;
            GrayscaleColorProfileFileName = Config.GrayscaleColorProfileFileName;
            RgbColorProfileFileName = Config.RgbColorProfileFileName;
            CmykColorProfileFileName = Config.CmykColorProfileFileName;
        }

        public LayerCollection Layers { get; private set; }

        public string GrayscaleColorProfileFileName { get; set; }

        public string RgbColorProfileFileName { get; set; }

        public string CmykColorProfileFileName { get; set; }

        public float ScreenXDpi { get; set; }

        public int MaxJsonLength { get; set; }
    }

    /// <summary>
    /// The canvas the editor's pages work with; it serializes in binary form as well.
    /// </summary>
    public class Canvas : CanvasSlim
    {
    }
}
