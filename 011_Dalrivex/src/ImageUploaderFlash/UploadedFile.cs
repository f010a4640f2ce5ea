namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Public view of one uploaded item: its index in the package and the converted files the
    /// client posted for it.
    /// </summary>
    public abstract class UploadedFile
    {
        public abstract ConvertedFileCollection ConvertedFiles { get; }

        public abstract int Index { get; }

        public abstract Package Package { get; }
    }
}
