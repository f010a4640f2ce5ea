namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// How text is shrunk to fit its box: by font size or by horizontal scale.
    /// </summary>
    public enum ShrinkMode
    {
        Size,
        Scale
    }
}
