using System.Globalization;
using System.Resources;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Resources
{
    /// <summary>
    /// Exception messages, read from the embedded Exceptions.resx for the current UI culture.
    /// </summary>
    internal static class Exceptions
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager("Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Resources.Exceptions", typeof(Exceptions).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string UnableDeserializeCanvas
        {
            get { return _resourceManager.GetString("UnableDeserializeCanvas", Culture); }
        }

        internal static string CanNotParseSvgVoText
        {
            get { return _resourceManager.GetString("CanNotParseSvgVoText", Culture); }
        }
    }
}
