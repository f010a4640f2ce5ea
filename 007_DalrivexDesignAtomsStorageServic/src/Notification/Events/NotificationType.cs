namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// None is the default value, so an event whose type was never set reads as None rather
    /// than Created.
    /// </summary>
    public enum NotificationType
    {
        None,
        Created,
        Updated,
        Deleted
    }
}
