using System;

namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Public designs of a tenant were created, updated or deleted; FileNames holds the name of each of ItemIds, in the same order.
    /// </summary>
    public class PublicDesignChangedEventArgs : EventArgs
    {
        public PublicDesignChangedEventArgs(string tenantId, NotificationType notificationType, string[] itemIds, string[] fileNames)
        {
            TenantId = tenantId;
            NotificationType = notificationType;
            ItemIds = itemIds;
            FileNames = fileNames;
        }

        public string TenantId { get; }

        public NotificationType NotificationType { get; }

        public string[] ItemIds { get; }

        public string[] FileNames { get; }
    }
}
