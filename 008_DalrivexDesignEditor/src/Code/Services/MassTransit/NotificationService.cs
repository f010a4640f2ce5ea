/*
 * Implements INotificationService by turning Notify calls into .NET events. Each Notify method
 * converts the storage NotificationType into the DesignAtoms enum, wraps the values in the
 * matching EventArgs, and raises the event on the caller's thread. The only state is the list of
 * subscribers on the five events. An unknown notification type throws before any event args are
 * built, so subscribers never see it.
 */
using System;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using Events = Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using StorageNotificationType = Dalrivex.AssetStorage.NotificationType;
using NotificationType = Dalrivex.DesignAtoms.StorageServices.Notification.Events.NotificationType;

namespace Dalrivex.DesignEditor.Code.Services.MassTransit
{
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// When an event has no subscribers, its Notify method only converts the type and builds
        /// the args.
        /// </summary>
        public event EventHandler<FontChangedEventArgs> FontChanged;
        public event EventHandler<PublicImageChangedEventArgs> PublicImageChanged;
        public event EventHandler<PrivateImageChangedEventArgs> PrivateImageChanged;
        public event EventHandler<PublicDesignChangedEventArgs> PublicDesignChanged;
        public event EventHandler<PrivateDesignChangedEventArgs> PrivateDesignChanged;

        public void NotifyFontChanged(string tenantId, StorageNotificationType notificationType, string[] ids)
        {
            // The conversion runs before the subscriber check, so an unsupported type throws even
            // when nothing is subscribed.
            var consumerNotificationType = this.ConvertNotificationType(notificationType);
            var args = new FontChangedEventArgs(tenantId, consumerNotificationType, ids);        
            // The null-conditional Invoke reads the delegate only once. Handlers run in the order
            // they subscribed. If one throws, the later handlers do not run and the exception goes
            // back to the caller.
            this.FontChanged?.Invoke(this, args);
        }

        public void NotifyPublicImageChanged(string tenantId, StorageNotificationType notificationType, string[] ids)
        {
            var consumerNotificationType = this.ConvertNotificationType(notificationType);
            var args = new PublicImageChangedEventArgs(tenantId, consumerNotificationType, ids);
            this.PublicImageChanged?.Invoke(this, args);
        }

        /// <summary>
        /// userId follows tenantId here, which matches the parameter order of
        /// PrivateImageChangedEventArgs.
        /// </summary>
        public void NotifyPrivateImageChanged(string tenantId, string userId, StorageNotificationType notificationType, string[] ids)
        {
            var consumerNotificationType = this.ConvertNotificationType(notificationType);
            var args = new PrivateImageChangedEventArgs(tenantId, userId, consumerNotificationType, ids);
            this.PrivateImageChanged?.Invoke(this, args);
        }

        public void NotifyPublicDesignChanged(string tenantId, StorageNotificationType notificationType, string[] ids, string[] fileNames)
        {
            var consumerNotificationType = this.ConvertNotificationType(notificationType);
            var args = new PublicDesignChangedEventArgs(tenantId, consumerNotificationType, ids, fileNames);
            this.PublicDesignChanged?.Invoke(this, args);
        }

        public void NotifyPrivateDesignChanged(string tenantId, string userId, StorageNotificationType notificationType, string[] ids, string[] fileNames)
        {
            var consumerNotificationType = this.ConvertNotificationType(notificationType);
            var args = new PrivateDesignChangedEventArgs(tenantId, userId, consumerNotificationType, ids, fileNames);
            this.PrivateDesignChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Each value is matched by name rather than cast by number, so the two enums do not need
        /// the same numeric values. For example, storage Deleted becomes Deleted, while an
        /// undefined value such as (StorageNotificationType)99 throws NotImplementedException with
        /// that value in the message.
        /// </summary>
        private NotificationType ConvertNotificationType(StorageNotificationType notificationType)
        {
            switch(notificationType)
            {
                case StorageNotificationType.None:
                    return NotificationType.None;
                case StorageNotificationType.Created:
                    return NotificationType.Created;
                case StorageNotificationType.Updated:
                    return NotificationType.Updated;
                case StorageNotificationType.Deleted:
                    return NotificationType.Deleted;
                default:
                    throw new NotImplementedException($"Unknown NotificationType {notificationType}");
            }
        }
    }
}
