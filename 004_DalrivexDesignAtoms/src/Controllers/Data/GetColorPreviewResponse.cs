/*
 * Response body that carries a single RGB color computed as a color preview.
 */
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetColorPreviewResponse
    {
        public RgbColor Preview { get; set; }
    }
}
