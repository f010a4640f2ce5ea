namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public partial class CanvasSlim
    {
        public ColorManagement GetColorManagement(bool isPreview)
        {
            return new ColorManagement(GrayscaleColorProfileFileName, RgbColorProfileFileName, CmykColorProfileFileName, isPreview);
        }
    }
}
