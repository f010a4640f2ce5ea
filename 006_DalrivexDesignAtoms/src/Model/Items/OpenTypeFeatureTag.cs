namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// OpenType layout features a text item can switch on. The values are those of the imaging
    /// library's tags, so GmConverters.OpenTypeFeatureConverter maps them one to one.
    /// </summary>
    public enum OpenTypeFeatureTag
    {
        Kern = 0,
        Liga = 1,
        Clig = 2,
        Calt = 3,
        Ccmp = 4,
        Locl = 5,
        Mark = 6,
        Mkmk = 7,
        Rlig = 8,
        Rclt = 9,
        Curs = 10,
        Small_Caps = 11,
        Subscript = 12,
        Super = 13
    }
}
