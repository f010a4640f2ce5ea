using System.Xml;

namespace Dalrivex.Svg
{
    /// <summary>
    /// Writes SVG elements into an XML document.
    /// </summary>
    public class SvgWriter
    {
        public const string SvgNamespace = "http://www.w3.org/2000/svg";

        public SvgWriter(XmlDocument document)
        {
            Document = document;
        }

        public XmlDocument Document { get; private set; }

        public XmlElement CreateXmlElementFromSvg(SvgElement svgElement)
        {
            return Document.CreateElement(svgElement.Name, SvgNamespace);
        }

        /// <summary>
        /// Writes the element's attributes that have a value other than their default, then its
        /// children when it writes its own.
        /// </summary>
        public void Write(SvgElement svgElement, XmlElement xmlElement)
        {
            foreach (SvgAttribute attribute in svgElement.GetAttributes())
            {
                string value = attribute.GetValue();
                if (value == null || value == attribute.DefaultValue)
                    continue;

                if (string.IsNullOrEmpty(attribute.NamespaceUri))
                    xmlElement.SetAttribute(attribute.LocalName, value);
                else
                    xmlElement.SetAttribute(attribute.LocalName, attribute.NamespaceUri, value);
            }

            var composite = svgElement as ISvgCompositeElement;
            if (composite != null)
                composite.WriteContent(xmlElement, this);
        }
    }
}
