using System;

namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Public images of a tenant were created, updated or deleted; ItemIds are their asset ids.
    /// </summary>
    public class PublicImageChangedEventArgs : EventArgs
    {
        public PublicImageChangedEventArgs(string tenantId, NotificationType notificationType, string[] itemIds)
        {
            TenantId = tenantId;
            NotificationType = notificationType;
            ItemIds = itemIds;
        }

        public string TenantId { get; }

        public NotificationType NotificationType { get; }

        public string[] ItemIds { get; }
    }
}
