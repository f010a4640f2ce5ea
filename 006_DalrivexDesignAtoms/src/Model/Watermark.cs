namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Defines a product watermark
    /// </summary>
    public class Watermark
    {
        /// <summary>
        /// Gets or sets storage id
        /// </summary>
        public string StorageId { get; set; }

        /// <summary>
        /// Gets or sets width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets height
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Copies all three fields. Returns object, so callers cast, as Surface.DeepClone does.
        /// </summary>
        public object Clone()
        {
            return new Watermark { Width = Width, Height = Height, StorageId = StorageId };
        }
    }
}
