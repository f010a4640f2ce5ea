/*
 * Gradient shapes; Linear is 0, so it is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum GradientType
    {
        Linear = 0,
        Radial = 1
    }
}
