/*
 * Internal lossless JPEG operations; None is 0, and the other five are crop, flip-and-rotate,
 * replace part, transpose and transverse.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    internal enum LosslessJpegTransformMode
    {
        LosslessJpegTransformModeNone = 0,
        LosslessJpegTransformModeCrop = 1,
        LosslessJpegTransformModeFlipAndRotate = 2,
        LosslessJpegTransformModeReplacePart = 3,
        LosslessJpegTransformModeTranspose = 4,
        LosslessJpegTransformModeTransverse = 5
    }
}
