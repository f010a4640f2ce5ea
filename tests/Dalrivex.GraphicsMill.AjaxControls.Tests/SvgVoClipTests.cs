using System.Drawing.Drawing2D;
using System.Xml;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg;
using Dalrivex.Svg;
using Xunit;

namespace Dalrivex.GraphicsMill.AjaxControls.Tests
{
    public class SvgVoClipTests
    {
        private static XmlElement Write(SvgVoClip clip)
        {
            var document = new XmlDocument();
            var writer = new SvgWriter(document);
            XmlElement element = writer.CreateXmlElementFromSvg(clip);
            document.AppendChild(element);
            writer.Write(clip, element);
            return element;
        }

        private static SvgVoClip Read(XmlElement element)
        {
            var clip = new SvgVoClip();
            new SvgReader().Read(clip, element);
            return clip;
        }

        [Fact]
        public void ClippedGroup_KeepsClipAndTransformThroughSvg()
        {
            var clip = new SvgVoClip { Clip = new RotatedRectangleF(50, 40, 100, 60, 30), Transform = new Matrix(1, 0, 0, 1, 5, 7) };

            XmlElement element = Write(clip);
            SvgVoClip read = Read(element);

            Assert.False(element.HasAttribute("transform"));
            Assert.StartsWith("url(#clip", element.GetAttribute("clip-path"));
            Assert.Equal(new float[] { 50, 40, 100, 60, 30 }, new[] { read.Clip.CenterX, read.Clip.CenterY, read.Clip.Width, read.Clip.Height, read.Clip.Angle });
            Assert.Equal(new float[] { 1, 0, 0, 1, 5, 7 }, read.Transform.Elements);
        }

        [Fact]
        public void UnclippedGroup_CarriesItsTransformItself()
        {
            XmlElement element = Write(new SvgVoClip { Transform = new Matrix(2, 0, 0, 2, 0, 0) });
            SvgVoClip read = Read(element);

            Assert.Equal(0, element.ChildNodes.Count);
            Assert.Null(read.Clip);
            Assert.Equal(new float[] { 2, 0, 0, 2, 0, 0 }, read.Transform.Elements);
        }
    }
}
