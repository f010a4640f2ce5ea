using System.Drawing;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using Color = System.Drawing.Color;

    /// <summary>
    /// Rectangle with a fill and a border; the border width is in points.
    /// </summary>
    public partial class RectangleVObject : BaseRectangleVObject
    {
        public RectangleVObject()
            : this(0F, 0F, minDimension, minDimension)
        {
        }

        public RectangleVObject(float left, float top, float width, float height)
            : base(left, top, width, height)
        {
            FillColor = Color.White;
            BorderColor = Color.Black;
            BorderWidth = 1;
        }

        public Color FillColor { get; set; }

        public Color BorderColor { get; set; }

        public float BorderWidth { get; set; }

        public override VObjectData GetVObjectData()
        {
            return new RectangleVObjectData(this);
        }
    }
}
