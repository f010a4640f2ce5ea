using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace Dalrivex.Svg
{
    public class SvgParseException : Exception
    {
        public SvgParseException(string message) : base(message)
        {
        }

        public SvgParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// An element that writes and reads its own children.
    /// </summary>
    public interface ISvgCompositeElement
    {
        void WriteContent(XmlElement xmlElement, SvgWriter svgWriter);

        void ReadContent(XmlElement xmlElement, SvgReader svgReader);
    }

    /// <summary>
    /// A node of an SVG document: its attributes, with extra ones added by the caller.
    /// </summary>
    public abstract class SvgNode
    {
        private readonly List<SvgAttribute> _customAttributes = new List<SvgAttribute>();

        public IList<SvgAttribute> CustomAttributes
        {
            get { return _customAttributes; }
        }

        public virtual IEnumerable<SvgAttribute> GetAttributes()
        {
            return _customAttributes;
        }
    }

    /// <summary>
    /// An SVG element with an id and a transform.
    /// </summary>
    public abstract class SvgElement : SvgNode
    {
        public abstract string Name { get; }

        public abstract string LocalName { get; }

        public string Id { get; set; }

        public Matrix Transform { get; set; }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            yield return new SvgAttribute("id", () => Id, v => Id = v);
            yield return new SvgAttribute("transform", () => TransformToString(Transform), v => Transform = SvgAttribute.ParseTransformAttribute(v, null));
            foreach (SvgAttribute attribute in base.GetAttributes())
                yield return attribute;
        }

        /// <summary>
        /// The matrix as an SVG matrix(a b c d e f); null for no matrix.
        /// </summary>
        protected static string TransformToString(Matrix transform)
        {
            if (transform == null)
                return null;

            return "matrix(" + string.Join(" ", transform.Elements.Select(e => e.ToString(CultureInfo.InvariantCulture))) + ")";
        }

        internal static string ColorToString(System.Drawing.Color color)
        {
            return color.A == 0 ? "none" : string.Format(CultureInfo.InvariantCulture, "rgb({0},{1},{2})", color.R, color.G, color.B);
        }

        internal static string OpacityToString(System.Drawing.Color color)
        {
            return color.A == 0 || color.A == 255 ? null : (color.A / 255f).ToString(CultureInfo.InvariantCulture);
        }

        internal static System.Drawing.Color ParseColor(string value, System.Drawing.Color current)
        {
            if (string.IsNullOrEmpty(value) || value == "none")
                return System.Drawing.Color.Transparent;

            List<float> rgb = value.StartsWith("rgb", StringComparison.Ordinal) ? SvgAttribute.ParseFloatArray(value, null) : null;
            System.Drawing.Color color = rgb != null && rgb.Count >= 3
                ? System.Drawing.Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2])
                : System.Drawing.ColorTranslator.FromHtml(value);
            return System.Drawing.Color.FromArgb(current.A == 0 ? 255 : current.A, color);
        }

        internal static System.Drawing.Color ApplyOpacity(string value, System.Drawing.Color current)
        {
            float opacity = SvgAttribute.ParseFloatAttribute(value, 1);
            return current.A == 0 ? current : System.Drawing.Color.FromArgb((int)System.Math.Round(opacity * 255), current);
        }
    }

    /// <summary>
    /// An element with a fill and a stroke.
    /// </summary>
    public abstract class SvgShape : SvgElement
    {
        protected SvgShape()
        {
            Fill = System.Drawing.Color.Black;
            Stroke = System.Drawing.Color.Transparent;
            StrokeWidth = 1;
        }

        public System.Drawing.Color Fill { get; set; }

        public System.Drawing.Color Stroke { get; set; }

        public float StrokeWidth { get; set; }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (SvgAttribute attribute in base.GetAttributes())
                yield return attribute;
            yield return new SvgAttribute("fill", () => ColorToString(Fill), v => Fill = ParseColor(v, Fill));
            yield return new SvgAttribute("fill-opacity", () => OpacityToString(Fill), v => Fill = ApplyOpacity(v, Fill));
            yield return new SvgAttribute("stroke", () => ColorToString(Stroke), v => Stroke = ParseColor(v, Stroke));
            yield return new SvgAttribute("stroke-opacity", () => OpacityToString(Stroke), v => Stroke = ApplyOpacity(v, Stroke));
            yield return new SvgAttribute("stroke-width", () => StrokeWidth.ToString(CultureInfo.InvariantCulture), v => StrokeWidth = SvgAttribute.ParseFloatAttribute(v, 1));
        }
    }

    /// <summary>
    /// One command of path data: a letter and its numbers.
    /// </summary>
    public class PathCommand
    {
        public PathCommand(string command, List<float> values)
        {
            Command = command;
            Values = values;
        }

        public string Command { get; private set; }

        public List<float> Values { get; private set; }

        public void ToSvgString(StringBuilder builder)
        {
            builder.Append(Command);
            for (int i = 0; i < Values.Count; i++)
            {
                builder.Append(i == 0 ? "" : " ");
                builder.Append(Values[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Splits path data into commands at each command letter.
        /// </summary>
        public static List<PathCommand> Parse(string data)
        {
            var result = new List<PathCommand>();
            if (string.IsNullOrEmpty(data))
                return result;

            int start = -1;
            for (int i = 0; i <= data.Length; i++)
            {
                bool isCommand = i < data.Length && char.IsLetter(data[i]) && data[i] != 'e' && data[i] != 'E';
                if (i == data.Length || isCommand)
                {
                    if (start >= 0)
                        result.Add(new PathCommand(data[start].ToString(), SvgAttribute.ParseFloatArray(data.Substring(start + 1, i - start - 1), new List<float>())));
                    start = i;
                }
            }
            return result;
        }
    }

    public class SvgPath : SvgShape
    {
        private List<PathCommand> _path = new List<PathCommand>();

        public override string Name
        {
            get { return "path"; }
        }

        public override string LocalName
        {
            get { return "path"; }
        }

        public List<PathCommand> Path
        {
            get { return _path; }
        }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (SvgAttribute attribute in base.GetAttributes())
                yield return attribute;
            yield return new SvgAttribute("d",
                () =>
                {
                    var builder = new StringBuilder();
                    foreach (PathCommand command in _path)
                    {
                        if (builder.Length > 0)
                            builder.Append(' ');
                        command.ToSvgString(builder);
                    }
                    return builder.ToString();
                },
                v => _path = PathCommand.Parse(v));
        }
    }

    public class SvgText : SvgShape, ISvgCompositeElement
    {
        public override string Name
        {
            get { return "text"; }
        }

        public override string LocalName
        {
            get { return "text"; }
        }

        public string Text { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public string FontFamily { get; set; }

        public float FontSize { get; set; }

        public string FontStyle { get; set; }

        public string FontWeight { get; set; }

        public string TextDecoration { get; set; }

        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (SvgAttribute attribute in base.GetAttributes())
                yield return attribute;
            yield return new SvgAttribute("x", () => X.ToString(CultureInfo.InvariantCulture), v => X = SvgAttribute.ParseFloatAttribute(v, 0));
            yield return new SvgAttribute("y", () => Y.ToString(CultureInfo.InvariantCulture), v => Y = SvgAttribute.ParseFloatAttribute(v, 0));
            yield return new SvgAttribute("font-family", () => FontFamily, v => FontFamily = v);
            yield return new SvgAttribute("font-size", () => FontSize.ToString(CultureInfo.InvariantCulture), v => FontSize = SvgAttribute.ParseFloatAttribute(v, 12));
            yield return new SvgAttribute("font-style", () => FontStyle, v => FontStyle = v);
            yield return new SvgAttribute("font-weight", () => FontWeight, v => FontWeight = v);
            yield return new SvgAttribute("text-decoration", () => TextDecoration, v => TextDecoration = v);
        }

        public void WriteContent(XmlElement xmlElement, SvgWriter svgWriter)
        {
            if (!string.IsNullOrEmpty(Text))
                xmlElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(Text));
        }

        public void ReadContent(XmlElement xmlElement, SvgReader svgReader)
        {
            Text = xmlElement.InnerText;
        }
    }

    /// <summary>
    /// A group; its children are written and read by the caller.
    /// </summary>
    public class SvgGroup : SvgElement
    {
        public override string Name
        {
            get { return "g"; }
        }

        public override string LocalName
        {
            get { return "g"; }
        }
    }

    /// <summary>
    /// An element the reader has no class for; only its id and transform are read.
    /// </summary>
    public class SvgUnknownElement : SvgElement
    {
        private readonly string _name;

        public SvgUnknownElement(string name)
        {
            _name = name;
        }

        public override string Name
        {
            get { return _name; }
        }

        public override string LocalName
        {
            get { return _name; }
        }
    }
}
