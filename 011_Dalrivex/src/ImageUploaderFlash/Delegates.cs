/*
 * Declares a parameterless callback type that returns nothing, for signalling completion.
 */
namespace Dalrivex.ImageUploaderFlash
{
    public delegate void CompletionCodeBlock();
}
