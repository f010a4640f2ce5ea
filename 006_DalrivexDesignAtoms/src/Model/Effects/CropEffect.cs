namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Cuts a rectangle out of an image: the rectangle starts at <see cref="X"/>, <see cref="Y"/> in
    /// pixels of the image and has the size the image has after the crop.
    /// </summary>
    public class CropEffect : BaseImageEffect
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int AfterCropWidth { get; set; }

        public int AfterCropHeight { get; set; }
    }
}
