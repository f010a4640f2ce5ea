namespace Dalrivex.DesignAtoms.Model.Utils
{
    /// <summary>
    /// File ids for change detection, as computed by <see cref="Dalrivex.DesignAtoms.Convert.Md5Utils"/>.
    /// </summary>
    public interface IMd5Util
    {
        /// <summary>
        /// An id built from the file's path, length and last write time; empty for a missing file.
        /// </summary>
        byte[] GetFileId(string imagePath);
    }
}
