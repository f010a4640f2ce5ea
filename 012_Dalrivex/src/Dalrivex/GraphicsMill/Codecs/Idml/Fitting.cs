/*
 * Content fitting modes; None is 0, so no fitting is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum Fitting
    {
        None = 0,
        FitContentProportionally = 1,
        FitFrameProportionally = 2,
        FitContentToFrame = 3
    }
}
