/*
 * Response body that holds an array of RGB preview colors for a batch request.
 */
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetColorPreviewsResponse
    {
        public RgbColor[] Previews { get; set; }
    }
}
