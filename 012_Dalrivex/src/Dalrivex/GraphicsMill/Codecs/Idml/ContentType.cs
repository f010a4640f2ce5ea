/*
 * Frame content kinds; Unassigned is 0, so it is the default.
 */
namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public enum ContentType
    {
        Unassigned = 0,
        Graphic = 1,
        Text = 2
    }
}
