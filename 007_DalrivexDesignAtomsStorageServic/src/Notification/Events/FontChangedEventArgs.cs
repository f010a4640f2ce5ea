using System;

namespace Dalrivex.DesignAtoms.StorageServices.Notification.Events
{
    /// <summary>
    /// Public fonts of a tenant were created, updated or deleted; ItemIds are their asset ids.
    /// </summary>
    public class FontChangedEventArgs : EventArgs
    {
        public FontChangedEventArgs(string tenantId, NotificationType notificationType, string[] itemIds)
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
