/*
 * List kinds; None is 0, so a paragraph is unlisted by default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum ListType
    {
        None = 0,
        Bullet = 1,
        Numbered = 2
    }
}
