/*
 * XMP node kinds: simple properties, three array kinds, localized text, structures, qualifiers and
 * items.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum XmpNodeType
    {
        SimpleProperty = 0,
        UnorderedArray = 1,
        OrderedArray = 2,
        AlternativeArray = 3,
        LocalizedText = 4,
        Structure = 5,
        Qualifier = 6,
        LocalizedTextItem = 7
    }
}
