namespace Dalrivex.DesignAtoms.Services
{
    /// <summary>
    /// Supplies the current user for change tracking.
    /// </summary>
    public interface ISessionContext
    {
        /// <summary>
        /// Getting user id for changes tracking.
        /// </summary>
        /// <returns>user id as a string</returns>
        string GetUserId();
    }
}
