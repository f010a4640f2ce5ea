/*
 * Names three kinds of image list: small, large and thumbnails, with Small as the default value 0.
 */
namespace Dalrivex.GraphicsMill.WinControls
{
    [ResDescription("ImageListType")]
    public enum ImageListType
    {
        [ResDescription("ImageListType_Small")]
        Small,

        [ResDescription("ImageListType_Large")]
        Large,

        [ResDescription("ImageListType_Thumbnails")]
        Thumbnails
    }
}
