using System;
using System.Collections.Generic;
using System.Xml;

namespace Dalrivex.Svg
{
    /// <summary>
    /// Reads SVG elements from XML. Elements are made by their local name; callers add their own
    /// kinds with Register.
    /// </summary>
    public class SvgReader
    {
        private readonly Dictionary<string, Func<XmlElement, SvgNode>> _factories = new Dictionary<string, Func<XmlElement, SvgNode>>
        {
            { "path", x => new SvgPath() },
            { "text", x => new SvgText() },
            { "g", x => new SvgGroup() }
        };

        public void Register(string localName, Func<XmlElement, SvgNode> factory)
        {
            _factories[localName] = factory;
        }

        public SvgNode CreateSvgNodeFromXml(XmlElement xmlElement)
        {
            Func<XmlElement, SvgNode> factory;
            if (_factories.TryGetValue(xmlElement.LocalName, out factory))
                return factory(xmlElement);

            return new SvgUnknownElement(xmlElement.LocalName);
        }

        /// <summary>
        /// Sets each attribute present in the XML, then reads the children of a node that reads
        /// its own.
        /// </summary>
        public void Read(SvgNode svgNode, XmlElement xmlElement)
        {
            foreach (SvgAttribute attribute in svgNode.GetAttributes())
            {
                if (xmlElement.HasAttribute(attribute.LocalName, attribute.NamespaceUri))
                    attribute.SetValue(xmlElement.GetAttribute(attribute.LocalName, attribute.NamespaceUri));
            }

            var composite = svgNode as ISvgCompositeElement;
            if (composite != null)
                composite.ReadContent(xmlElement, this);
        }
    }
}
