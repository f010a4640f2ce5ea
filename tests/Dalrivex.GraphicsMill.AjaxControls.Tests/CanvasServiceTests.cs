using System.IO;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects;
using Xunit;
using PointF = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;

namespace Dalrivex.GraphicsMill.AjaxControls.Tests
{
    public class CanvasServiceTests
    {
        [Fact]
        public void UpdateTextVObject_ReturnsTheMeasuredTextWithItsPreview()
        {
            var text = new TextVObject("Hello", new PointF(10, 20), "DejaVu Sans", 24) { Bold = true };
            var data = new TextVObjectData(text);

            TextVObjectData result = new CanvasService().UpdateTextVObject(data, 72, 2);

            Assert.Equal("Hello", result.Txt);
            Assert.True(result.B);
            // The text is measured: wider than high, and its box grows from the old top-left corner.
            var updated = new TextVObject();
            result.ApplyState(updated);
            Assert.True(updated.Rectangle.Width > updated.Rectangle.Height);
            Assert.Equal(10, updated.Rectangle.Location.X, 1);
            Assert.Equal(20, updated.Rectangle.Location.Y, 1);
            Assert.True(File.Exists(FileCache.GetInstance().GetAbsolutePublicCachePath(result.Prv)));
        }

        [Fact]
        public void UpdateTextVObject_KeepsPostedWebColorsAndClip()
        {
            var data = new TextVObjectData(new TextVObject("Hi", new PointF(0, 0), "DejaVu Sans", 12))
            {
                TC = "rgba(255,0,0,0.502)",
                FC = "#00ff00",
                Cl = new float[] { 30, 20, 40, 10, 15 }
            };

            TextVObjectData result = new CanvasService().UpdateTextVObject(data, 72, 1);

            Assert.Equal("rgba(255,0,0,0.502)", result.TC);
            Assert.Equal("rgba(0,255,0,1)", result.FC);
            Assert.Equal(new float[] { 30, 20, 40, 10, 15 }, result.Cl);
        }
    }
}
