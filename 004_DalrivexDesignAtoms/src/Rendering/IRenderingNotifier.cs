/*
 * Callbacks for the begin, each print area, each file and the end of a rendering run, each passed
 * the caller's state.
 */
namespace Dalrivex.DesignAtoms.Rendering
{
    public interface IRenderingNotifier
    {
        void OnRenderingBegin(object state);

        void OnRenderedPrintArea(object state, float width, float height, float dpi);

        void OnRenderedFile(object state, long length);

        void OnRenderingEnd(object state);
    }
}
