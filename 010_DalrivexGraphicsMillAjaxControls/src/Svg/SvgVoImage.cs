using System.Collections.Generic;
using Dalrivex.Svg;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
    /// <summary>
    /// Image object saved as a clip group whose image, stored through an IFileStorage, is named
    /// by an extra SVG attribute.
    /// </summary>
    public class SvgVoImage : SvgVoClip
    {
        public override IEnumerable<SvgAttribute> GetAttributes()
        {
            foreach (SvgAttribute attr in base.GetAttributes())
                yield return attr;
            yield return new SvgAttribute("image", null, SvgVoText.VoNamespace, () => ImageUri, v => ImageUri = v);
        }

        /// <summary>
        /// The key IFileStorage.Put returned for the image file.
        /// </summary>
        public string ImageUri { get; set; }
    }
}
