namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// OpenType layout features a text item can switch on.
    /// </summary>
    public enum OpenTypeFeatureTag
    {
        Small_Caps,
        Subscript,
        Super,
        CapitalToLowerCaseCharacters,
        LowerToUpperCaseCharacters
    }
}
