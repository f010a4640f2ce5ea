using Dalrivex.GraphicsMill.AjaxControls.VectorObjects;
using Xunit;
using PointF = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;

namespace Dalrivex.GraphicsMill.AjaxControls.Tests
{
    public class PsdTextPreviewTests
    {
        [Fact]
        public void UpdatePsdTextVObject_SizesThePreviewForThePsdFontItDraws()
        {
            // Drawn with the PSD's 40 pt font while the live size is 8 pt.
            var text = new PsdTextVObject("Hello", new PointF(10, 20), "DejaVu Sans", 40) { CustomFont = false };
            text.FontSize = 8;

            PsdTextVObjectData result = new CanvasService().UpdatePsdTextVObject(new PsdTextVObjectData(text), 72, 1);

            using (var preview = System.Drawing.Image.FromFile(FileCache.GetInstance().GetAbsolutePublicCachePath(result.Prv)))
            {
                Assert.True(preview.Height >= 40, "preview " + preview.Width + "x" + preview.Height);
                Assert.True(preview.Width >= 80, "preview " + preview.Width + "x" + preview.Height);
            }
        }
    }
}
