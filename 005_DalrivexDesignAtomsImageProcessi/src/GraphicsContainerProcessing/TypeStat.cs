/*
 * Plain counters for image, shape and text items, with no logic.
 */
namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public class TypeStat
    {
        public int Images { get; set; }
        public int Shapes { get; set; }
        public int Texts { get; set; }
    }
}
