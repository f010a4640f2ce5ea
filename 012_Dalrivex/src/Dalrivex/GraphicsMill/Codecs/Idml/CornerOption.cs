/*
 * Corner effect styles; None is 0, so plain corners are the default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum CornerOption
    {
        None = 0,
        Rounded = 1,
        InverseRounded = 2,
        Inset = 3,
        Bevel = 4,
        Fancy = 5
    }
}
