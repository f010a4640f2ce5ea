/*
 * Text case styles; None (0) is a separate member from Normal (1).
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum Capitalization
    {
        None = 0,
        Normal = 1,
        AllCaps = 2,
        SmallCaps = 3,
        CapToSmallCap = 4,
        LowerCase = 5
    }
}
