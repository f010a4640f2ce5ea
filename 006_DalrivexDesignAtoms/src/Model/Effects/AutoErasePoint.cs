namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// A point picked on an image for auto erase, with the colour the image has there.
    /// </summary>
    public class AutoErasePoint
    {
        public Dalrivex.GraphicsMill.Color PointColor { get; set; }
    }
}
