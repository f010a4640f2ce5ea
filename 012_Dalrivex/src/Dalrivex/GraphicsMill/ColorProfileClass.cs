namespace Dalrivex.GraphicsMill
{
    public enum ColorProfileClass
    {
        Unknown = 0,
        /// <summary>
        /// Each value packs four ASCII bytes big-endian, as the trailing tags show.
        /// </summary>
        Input = 1935896178, // "scnr"
        Display = 1835955314, // "mntr"
        Output = 1886549106, // "prtr"
        Link = 1818848875, // "link"
        Abstract = 1633842036, // "abst"
        ColorSpace = 1936744803, // "spac"
        NamedColor = 1852662636 // "nmcl"
    }
}
