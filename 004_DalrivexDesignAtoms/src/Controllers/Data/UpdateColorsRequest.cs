/*
 * Request data for updating colors: a serialized canvas string plus a serialized color string.
 * ItemColorData describes one item by its id and text, along with a GraphicsMill color for each
 * part that can be colored, such as fill, border, stroke, shadow and grid lines.
 */
using Dalrivex.GraphicsMill;
using System.Web;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class UpdateColorsRequest
    {
        public UpdateColorsRequest()
        {
        }

        /// <summary>
        /// Copies only the canvas and color strings from a batch item; its other fields, including
        /// the color settings, are dropped.
        /// </summary>
        public UpdateColorsRequest(MultiCallRequestItem requestItem)
        {
            this.CanvasData = requestItem.CanvasData;
            this.ColorData = requestItem.ColorData;
        }

        public string CanvasData { get; set; }

        public string ColorData { get; set; }
    }

    public class ItemColorData
    {
        public string Id { get; set; }
        public Color Color { get; set; }
        public Color Fill { get; set; }
        public Color Border { get; set; }
        public Color AltBorder { get; set; }
        public Color AltColor { get; set; }
        public string Text { get; set; }
        public Color Stroke { get; set; }
        public Color Shadow { get; set; }
        public Color VerticalLineColor { get; set; }
        public Color HorizontalLineColor { get; set; }
    }
}
