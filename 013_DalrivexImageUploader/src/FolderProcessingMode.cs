/*
 * Three modes; Skip is zero and so is what an unset field of this type holds.
 */
namespace Dalrivex.ImageUploader
{
    public enum FolderProcessingMode
    {
        Skip,

        Show,

        Upload
    }
}
