namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Makes the background of an image transparent.
    /// </summary>
    public class AutoEraseEffect : BaseImageEffect
    {
    }
}
