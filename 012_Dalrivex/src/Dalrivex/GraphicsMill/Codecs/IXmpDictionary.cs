/*
 * Non-generic dictionary of XMP data that can also list namespaces and find keys by namespace.
 */
using System.Reflection;

namespace Dalrivex.GraphicsMill.Codecs
{
    [DefaultMember("Item")]
    public interface IXmpDictionary : System.Collections.IDictionary
    {
        XmpNamespace[] Namespaces { get; }

        string[] FindKeysByNamespace(XmpNamespace ns);
    }
}
