/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace Dalrivex.ImageUploader
{
    public delegate void CompletionCodeBlock();
}
