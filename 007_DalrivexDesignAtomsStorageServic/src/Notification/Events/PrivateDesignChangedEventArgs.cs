using System;

namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Designs a user of a tenant owns were created, updated or deleted; FileNames holds the name of each of ItemIds, in the same order.
    /// </summary>
    public class PrivateDesignChangedEventArgs : EventArgs
    {
        public PrivateDesignChangedEventArgs(string tenantId, string userId, NotificationType notificationType, string[] itemIds, string[] fileNames)
        {
            TenantId = tenantId;
            UserId = userId;
            NotificationType = notificationType;
            ItemIds = itemIds;
            FileNames = fileNames;
        }

        public string TenantId { get; }

        public string UserId { get; }

        public NotificationType NotificationType { get; }

        public string[] ItemIds { get; }

        public string[] FileNames { get; }
    }
}
