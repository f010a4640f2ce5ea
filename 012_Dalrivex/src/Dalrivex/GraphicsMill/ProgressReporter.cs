namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// A pipeline element that passes each image on unchanged and raises <see cref="Progress"/> as the
    /// image passes through it.
    /// </summary>
    public sealed class ProgressReporter : PipelineElement
    {
        public ProgressReporter() : base("ProgressReporter", false, false, false)
        {
        }

        /// <summary>Raised when an image passes through the element.</summary>
        public event ProgressEventHandler Progress;

        internal override Bitmap Process(Bitmap image)
        {
            ValidateState();
            Progress?.Invoke(this, new ProgressEventArgs(1f));
            return image;
        }
    }
}
