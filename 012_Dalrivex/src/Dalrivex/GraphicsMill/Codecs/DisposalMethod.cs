/*
 * Frame disposal modes; NotSpecified (0) is distinct from None (1).
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum DisposalMethod
    {
        NotSpecified = 0,
        None = 1,
        Background = 2,
        Previous = 3
    }
}
