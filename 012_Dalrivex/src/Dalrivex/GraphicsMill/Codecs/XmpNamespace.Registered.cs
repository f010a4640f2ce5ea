namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class XmpNamespace
    {
        /// <summary>Adds the namespaces of the XMP specification and of the schemas the library reads.</summary>
        private static void GetRegisteredNamespaces()
        {
            string[,] known =
            {
                { "http://www.w3.org/XML/1998/namespace", "xml" },
                { "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "rdf" },
                { "http://purl.org/dc/elements/1.1/", "dc" },
                { "http://ns.adobe.com/xap/1.0/", "xmp" },
                { "http://ns.adobe.com/xap/1.0/rights/", "xmpRights" },
                { "http://ns.adobe.com/xap/1.0/mm/", "xmpMM" },
                { "http://ns.adobe.com/xap/1.0/bj/", "xmpBJ" },
                { "http://ns.adobe.com/xap/1.0/t/pg/", "xmpTPg" },
                { "http://ns.adobe.com/xmp/1.0/DynamicMedia/", "xmpDM" },
                { "http://ns.adobe.com/xap/1.0/sType/ResourceRef#", "stRef" },
                { "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "stEvt" },
                { "http://ns.adobe.com/pdf/1.3/", "pdf" },
                { "http://ns.adobe.com/photoshop/1.0/", "photoshop" },
                { "http://ns.adobe.com/tiff/1.0/", "tiff" },
                { "http://ns.adobe.com/exif/1.0/", "exif" },
                { "http://ns.adobe.com/exif/1.0/aux/", "aux" },
                { "http://ns.adobe.com/camera-raw-settings/1.0/", "crs" },
                { "http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/", "Iptc4xmpCore" }
            };
            for (int i = 0; i < known.GetLength(0); i++)
            {
                _AddNamespace(known[i, 0], known[i, 1]);
            }
        }
    }

    /// <summary>Reading CheckInit runs the library's one-time initialization before a type that needs it.</summary>
    internal static class StaticInitializer
    {
        internal static readonly bool CheckInit = true;
    }
}
