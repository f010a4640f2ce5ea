namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Where the text of a crop mark stands along it.
    /// </summary>
    public enum CropMarkTextAlignment
    {
        Start,
        Center,
        End
    }
}
