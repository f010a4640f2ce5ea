namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Unknown is the default value, so an event whose type was never set reads as Unknown rather
    /// than Created.
    /// </summary>
    public enum NotificationType
    {
        Unknown,
        Created,
        Updated,
        Deleted
    }
}
