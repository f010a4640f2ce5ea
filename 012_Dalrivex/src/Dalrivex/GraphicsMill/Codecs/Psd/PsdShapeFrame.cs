using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public sealed partial class PsdShapeFrame : PsdFrame
    {
        bool _shapeFrameDataLoaded;

        Brush _brush;
        Pen _pen;
        
        public Brush Brush
        {
            get
            {
                // Shape data is read on first access to either Brush or Pen, so both fields are
                // filled together.
                LoadShapeFrameData();

                return _brush;
            }
        }

        public Pen Pen
        {
            get
            {
                LoadShapeFrameData();

                return _pen;
            }
        }

        /// <summary>Gets the colour space of the shape's fill and stroke colours: the colour space of the layer.</summary>
        public ColorSpace ColorSpace
        {
            get { return PixelFormat.ColorSpace; }
        }
    }
}
