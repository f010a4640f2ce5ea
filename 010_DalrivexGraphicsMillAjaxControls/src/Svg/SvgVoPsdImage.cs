/*
 * SVG element for a PSD-derived image: it yields every base attribute, then adds an
 * "original-image" attribute bound to OriginalPrivateCacheFileName.
 */
using System.Collections.Generic;
using Dalrivex.Svg;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
  public class SvgVoPsdImage : SvgVoImage
  {
    public override IEnumerable<SvgAttribute> GetAttributes()
    {
      var baseAttributes = base.GetAttributes();
      foreach (var attr in baseAttributes)
        yield return attr;
      // The getter and setter lambdas read and write the property when attributes are written or
      // parsed.
      yield return new SvgAttribute("original-image", "", "http://www.vendor.example/graphicsmill/vectorobjects",
                                    () => OriginalPrivateCacheFileName, v => OriginalPrivateCacheFileName = v);
    }

    public string OriginalPrivateCacheFileName { get; set; }
  }
}
