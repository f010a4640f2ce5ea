/*
 * Writes an SVG group that is clipped by a rotated rectangle. The clip is also stored as a custom
 * "clip" attribute so it can be read back. When a clip exists, WriteContent appends a clipPath
 * with a fresh id, points the group's clip-path at it, and moves the group's transform onto an
 * inner g appended last. GetAttributes then leaves out the outer transform, and ReadContent
 * recovers the transform from that last child. Because of this, the clip outline stays in
 * untransformed coordinates while the content is transformed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing.Drawing2D;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
using Dalrivex.Svg;
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
    public class SvgVoClip : SvgElement, ISvgCompositeElement
    {
        public RotatedRectangleF Clip { get; set; }
        private readonly string _name = "g";
        public override string Name
        {
            get
            {
                return _name;
            }
        }
        public override string LocalName
        {
            get
            {
                return _name;
            }
        }
        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            // With a clip, the transform is written on the inner g instead. If it also stayed
            // here, SVG would transform the clipPath's user space too.
            bool hasClip = Clip != null;
            foreach (SvgAttribute attr in base.GetAttributes())
            {
                if (!hasClip || attr.LocalName != "transform")
                    yield return attr;
            }

            // Always emitted, with an empty value when there is no clip. The value is center X,
            // center Y, width, height and angle in invariant culture, for example "10 20 100 50
            // 30".
            yield return new SvgAttribute(
                "clip",
                "",
                "http://www.graphicsmill.example/vectorobjects",
                delegate()
                {
                    if (Clip == null)
                        return "";
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}", Clip.CenterX, Clip.CenterY, Clip.Width, Clip.Height, Clip.Angle);
                },
                delegate(string v)
                {
                    // Anything other than exactly five numbers, including the empty string, clears
                    // Clip.
                    var list = SvgAttribute.ParseFloatArray(v, null);
                    if (list != null && list.Count == 5)
                        Clip = new RotatedRectangleF(list[0], list[1], list[2], list[3], list[4]);
                    else
                        Clip = null;
                }
            );
        }
        /// <summary>
        /// Only a clipped group has the moved transform, so nothing is read when the clip attribute
        /// is absent.
        /// </summary>
        public void ReadContent(XmlElement xmlElement, SvgReader svgReader)
        {
            if (xmlElement.HasAttribute("clip", "http://www.graphicsmill.example/vectorobjects"))
            {
                // WriteContent appends the transform-holding inner g last, which is why the last
                // child is used here.
                var element = xmlElement.LastChild as XmlElement;
                Transform = SvgAttribute.ParseTransformAttribute(element.GetAttribute("transform"), null);
            }
        }
        public void WriteContent(XmlElement xmlElement, SvgWriter svgWriter)
        {
            if (Clip != null)
            {
                XmlDocument document = xmlElement.OwnerDocument;
                // create clip path
                XmlElement clipPath = document.CreateElement("clipPath", "http://www.w3.org/2000/svg");

                // The GUID in "N" format gives 32 hex digits, so several clipped groups in one
                // document get distinct ids.
                string clipId = "clip" + Guid.NewGuid().ToString("N");
                clipPath.SetAttribute("id", clipId);

                xmlElement.AppendChild(clipPath);

                // calc data for path element
                string pathCommands;
                // The GraphicsPath is disposed after its points are flattened into alternating x,
                // y values.
                using (GraphicsPath gp = Clip.GetPath())
                {
                    var coords = new List<float>(gp.PathPoints.Length * 2);
                    foreach (var p in gp.PathPoints)
                    {
                        coords.Add(p.X);
                        coords.Add(p.Y);
                    }

                    var commands = new StringBuilder();
                    // One M command carries every point. Under SVG path rules, the pairs after the
                    // first are implicit line-to segments, and Z closes the outline.
                    new PathCommand("M", coords).ToSvgString(commands); // Start
                    commands.Append(' ');
                    new PathCommand("Z", new List<float>()).ToSvgString(commands); // End

                    pathCommands = commands.ToString();
                }

                // create path element
                clipPath = document.CreateElement("path", "http://www.w3.org/2000/svg");
                // LastChild is still the clipPath appended above, so the path lands inside it.
                xmlElement.LastChild.AppendChild(clipPath);

                clipPath.SetAttribute("d", pathCommands);

                // set clip-path
                xmlElement.SetAttribute("clip-path", string.Format("url(#{0})", clipId));

                // add g element to hold transform
                xmlElement.AppendChild(document.CreateElement("g", "http://www.w3.org/2000/svg"));

                XmlAttribute transformAttr = document.CreateAttribute("transform");
                string transformAttrValue = TransformToString(Transform);
                transformAttr.Value = transformAttrValue;

                // LastChild is now the new inner g, which receives the transform that
                // GetAttributes left out.
                xmlElement.LastChild.Attributes.Append(transformAttr);
            }
        }
    }
}
