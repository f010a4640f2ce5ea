/*
 * Exposes two POST endpoints that convert web color strings between CMYK and RGB through the
 * injected color management service. CmykToRgb parses the string as a CMYK color and returns its
 * RGB preview as a web color. RgbToCmyk converts an sRGB color to CMYK, then returns that CMYK
 * value combined with its own RGB preview. Both endpoints reply with a JSON object holding one
 * Color property.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.GraphicsMill;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers {
    [ApiKeyAuthorizationFilter]
    public class ColorConvertorController : ApiController  {
        private readonly IColorManagement _colorManagement;

        public ColorConvertorController(IColorManagement colorManagement) {
            _colorManagement = colorManagement;
        }

        [HttpPost]
        public HttpResponseMessage CmykToRgb(string color) {
            // A null string is rejected with 400 before parsing.
            if (color == null)
                throw ControllerHelper.CreateHttpResponseException("Parameter cmykColor cannot be null", HttpStatusCode.BadRequest);
            // The as cast gives null when the parsed color is not a CMYK color.
            var cmykColor = ColorUtils.ParseWebColor(color) as CmykColor;
            return ControllerHelper.ToJsonResponse(new { Color = ColorUtils.ConvertToWebColor(ColorManagement.GetPreviewColor(_colorManagement, cmykColor)) });
        }

        [HttpPost]
        public HttpResponseMessage RgbToCmyk(string color) {
            if (color == null)
                throw ControllerHelper.CreateHttpResponseException("Parameter rgbColor cannot be null", HttpStatusCode.BadRequest);

            var rgbColor = ColorUtils.ParseWebColor(color) as RgbColor;
            // A string that parses to anything other than an RGB color also gets 400.
            if (rgbColor == null)
                throw ControllerHelper.CreateHttpResponseException("Parameter rgbColor not correct", HttpStatusCode.BadRequest);
            // Builds a converter from RGB pixels tagged with the sRGB profile to the CMYK color
            // space, then applies it to the single color.
            var cmykColor = ColorManagement.GetColorConverter(_colorManagement, new ColorManagement.ImageParams(ColorManagement.GetPixelFormat(ColorSpace.Rgb),
              ColorManagement.GetSrgbProfile()), ColorSpace.Cmyk).ConvertColor(rgbColor);
            // The preview is taken from the converted CMYK value, so the reply shows how that CMYK
            // color will look on screen.
            var cmykPreview = ColorManagement.GetPreviewColor(_colorManagement, cmykColor);

            return ControllerHelper.ToJsonResponse(new { Color = ColorUtils.ConvertToRelativeCmykWebColor(cmykColor as CmykColor, ColorUtils.ConvertToWebColor(cmykPreview)) });
        }
    }
}
