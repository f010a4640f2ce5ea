namespace Dalrivex.DesignAtoms.Model.Conditions.Items
{
    /// <summary>
    /// The unit a size of an item is given in: points of the design or pixels of the output.
    /// </summary>
    public enum ItemUnitType
    {
        Point,
        Pixel
    }
}
