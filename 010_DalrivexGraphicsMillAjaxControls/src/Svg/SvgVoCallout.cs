/*
 * Serializes a callout vector object to and from SVG as a group holding a closed path for the
 * outline and a text element for the label. WriteContent copies the public style and geometry
 * properties into the private path and text nodes, then writes them as children of the given XML
 * element. ReadContent reverses this: it parses child elements until it has both a path and a text
 * node, copies their values back into the properties, and throws SvgParseException if either is
 * missing. The text's vertical offset comes from the font's cell ascent via System.Drawing.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Imaging;

using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.Svg;
using System.Globalization;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
    using Color = System.Drawing.Color;

    public class SvgVoCallout : SvgElement, ISvgCompositeElement
    {
        /// <summary>
        /// Both Name and LocalName report this tag, so the callout is written as an SVG group
        /// element.
        /// </summary>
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

        /// <summary>
        /// Adds no attributes of its own, because the callout's data travels in the child elements.
        /// </summary>
        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (var attr in base.GetAttributes())
                yield return attr;
        }

        /// <summary>
        /// ReadContent replaces these nodes with the parsed ones.
        /// </summary>
        private SvgPath _shape = new SvgPath();

        private SvgText _text = new SvgText();

        public void WriteContent(XmlElement xmlElement, SvgWriter svgWriter)
        {
            _shape.Stroke = this.Stroke;
            _shape.StrokeWidth = this.StrokeWidth;
            _shape.Fill = this.Fill;

            var points = this.Points;

            //Build path
            if ((points != null) && (points.Length > 0))
            {
                // All points go into one move command as flat x,y pairs. For example,
                // (0,0),(10,0),(5,8) gives the values 0 0 10 0 5 8, and the trailing Z closes the
                // outline. ReadContent relies on this layout.
                var pathCmd = new PathCommand("M", new List<float>());
                for (int i = 0; i < points.Length; i++)
                {
                    pathCmd.Values.Add(points[i].X);
                    pathCmd.Values.Add(points[i].Y);
                }

                _shape.Path.Add(pathCmd);
                _shape.Path.Add(new PathCommand("Z", new List<float>()));
            }

            //Set text message
            _text.Text = this.Text;
            _text.X = this.X;
            _text.Y = this.Y;

            _text.Fill = this.TextColor;
            _text.FontFamily = this.FontFamily;
            _text.FontSize = this.FontSize;

            // A false flag leaves the attribute null, and ReadContent's null checks turn that
            // absence back into false.
            _text.FontStyle = (this.Italic) ? "italic" : null;
            _text.FontWeight = (this.Bold) ? "bold" : null;
            _text.TextDecoration = (this.Underline) ? "underline" : null;

            ((SvgNode)_text).CustomAttributes.Add(new SvgAttribute("text-anchor", ()=> "middle", v=> { }));

            ((SvgNode)_text).CustomAttributes.Add(
                new SvgAttribute("dy",
                    ()=>
                    {
                        // text-anchor middle centres the label on X, and a positive dy of half the
                        // scaled ascent moves it down so it sits roughly centred on Y. For
                        // example, FontSize 20 with an ascent of half an em gives dy 5. Both
                        // setters are no-ops, so these attributes are ignored when reading.
                        return (this.GetFontAscent() / 2f).ToString(CultureInfo.InvariantCulture);
                    },
                    (string v) =>
                    {
                        
                    }));

            // The path is appended before the text, so the label paints over the outline.
            XmlElement element = svgWriter.CreateXmlElementFromSvg(_shape);
            xmlElement.AppendChild(element);
            svgWriter.Write(_shape, element);

            element = svgWriter.CreateXmlElementFromSvg(_text);
            xmlElement.AppendChild(element);
            svgWriter.Write(_text, element);
        }

        public void ReadContent(XmlElement xmlElement, SvgReader svgReader)
        {
            //Read name and text
            _shape = null;
            _text = null;
            foreach (var childNode in xmlElement.ChildNodes)
            {
                var voElement = childNode as XmlElement;
                if (voElement != null)
                {
                    // Every child element is parsed. Nodes that are neither a path nor text are
                    // read and then dropped.
                    var node = svgReader.CreateSvgNodeFromXml(voElement);
                    svgReader.Read(node, voElement);

                    if (node is SvgPath)
                    {
                        _shape = node as SvgPath;
                    }
                    else if (node is SvgText)
                    {
                        _text = node as SvgText;
                    }
                }

                // Stops at the first point where both kinds are set. A repeated path seen before
                // any text overwrites the earlier one.
                if ((_text != null) && (_shape != null))
                    break;
            }

            if ((_shape != null) && (_text != null))
            {
                Text = _text.Text;
                X = _text.X;
                Y = _text.Y;

                TextColor = _text.Fill;
                FontFamily = _text.FontFamily;
                FontSize = _text.FontSize;

                // These are substring matches, so any value that contains the keyword sets the
                // flag.
                Italic = (_text.FontStyle != null) && (_text.FontStyle.Contains("italic"));
                Bold = (_text.FontWeight != null) && (_text.FontWeight.Contains("bold"));
                Underline = (_text.TextDecoration != null) && (_text.TextDecoration.Contains("underline"));

                Stroke = this._shape.Stroke;
                StrokeWidth = this._shape.StrokeWidth;
                Fill = this._shape.Fill;

                //Extract points from path
                List<PointF> points = new List<PointF>();

                // Only the first path command's values are paired up, and the loop bound drops a
                // trailing unpaired value. For example, 5 values give 2 points.
                List<float> points2 = _shape.Path[0].Values;
                for (int i = 0; i < points2.Count - 1; i += 2)
                {
                    points.Add(new PointF(points2[i], points2[i + 1]));
                }

                Points = points.ToArray();
            }
            else
            {
                throw new SvgParseException(Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Resources.Exceptions.CanNotParseSvgVoText);
            }
        }

        public Color Fill { get; set; }

        public Color Stroke { get; set; }

        public float StrokeWidth { get; set; }

        /// <summary>
        /// Null or empty leaves the path without commands when writing.
        /// </summary>
        public PointF[] Points { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public string Text { get; set; }

        public Color TextColor { get; set; }

        public float FontSize { get; set; }

        public string FontFamily { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        /// <summary>
        /// Scales the family's cell ascent from design units to FontSize by computing FontSize ×
        /// ascent / em height. For example, an ascent of 1854 on a 2048-unit em at size 16 gives
        /// about 14.5. The style flags select the matching metrics.
        /// </summary>
        private float GetFontAscent()
        {
            var family = new FontFamily(FontFamily);
            var effects = FontStyle.Regular;
            if (Bold) effects |= FontStyle.Bold;
            if (Italic) effects |= FontStyle.Italic;
            if (Underline) effects |= FontStyle.Underline;
            var lineSpacing = family.GetEmHeight(effects);
            var ascent = family.GetCellAscent(effects);
            return (FontSize * ascent) / lineSpacing;
        }



    }
}
