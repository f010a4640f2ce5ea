using System;

namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Images a user of a tenant owns were created, updated or deleted; ItemIds are their asset ids.
    /// </summary>
    public class PrivateImageChangedEventArgs : EventArgs
    {
        public PrivateImageChangedEventArgs(string tenantId, string userId, NotificationType notificationType, string[] itemIds)
        {
            TenantId = tenantId;
            UserId = userId;
            NotificationType = notificationType;
            ItemIds = itemIds;
        }

        public string TenantId { get; }

        public string UserId { get; }

        public NotificationType NotificationType { get; }

        public string[] ItemIds { get; }
    }
}
