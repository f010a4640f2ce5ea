namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Specifies the appearance of a border.
    /// </summary>
    public enum BorderStyle
    {
        /// <summary>
        /// Specifies that no border should be displayed. 
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies that a three-dimensional border appearance with intermediate-gray border coloring should be displayed.
        /// </summary>
        Fixed3D = 1,

        /// <summary>
        /// Specifies that a single border should be displayed.
        /// </summary>
        FixedSingle = 2
    }
}
