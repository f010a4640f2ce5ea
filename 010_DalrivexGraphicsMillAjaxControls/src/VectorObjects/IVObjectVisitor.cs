/*
 * Declares a visitor with twelve Visit overloads, one per vector object type, so that an
 * implementation handles each kind of object in its own method.
 */
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.VectorObjects
{
    public interface IVObjectVisitor
    {
        void Visit(RectangleVObject rectangleVO);
        void Visit(EllipseVObject ellipseVO);
        void Visit(ImageVObject imageVO);
        void Visit(CurvedTextVObject curvedTextVO);
        void Visit(PlainTextVObject plainTextVO);
        void Visit(BoundedTextVObject boundedVO);
        void Visit(PlaceholderVObject placeholderVO);
        void Visit(LineVObject lineVO);
        void Visit(DashedLineVObject dashedLineVO);
        void Visit(PolylineVObject polylineVO);
        void Visit(SvgVObject svgVO);
        void Visit(GridVObject gridVO);
    }
}
