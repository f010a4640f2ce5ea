/*
 * A mutable context object that holds one integer data index for rendering.
 */
namespace Dalrivex.DesignAtoms.Rendering
{
    public class RenderingContext
    {
        public int DataIndex { get; set; }
    }
}
