/*
 * Receives five kinds of asset storage notification messages through MassTransit. For each message
 * it pulls out the DTO ids, and the names for designs, then passes them to NotificationService
 * with the tenant id as a string. The injected service is kept only if it is the concrete
 * NotificationService. If it is any other implementation, every Consume call finishes without
 * notifying anyone.
 */
using System.Linq;
using MassTransit;
using Dalrivex.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using NotificationType = Dalrivex.AssetStorage.NotificationType;

namespace Dalrivex.DesignEditor.Code.Services.MassTransit
{
    /// <summary>
    /// Consumer for asset storage notification messages
    /// </summary>
    public class DesignEditorConsumer : IConsumer<IFontNotification>, IConsumer<IDesignNotification>, IConsumer<IPrivateDesignNotification>, IConsumer<IImageNotification>, IConsumer<IPrivateImageNotification>
    {
        /// <summary>
        /// This is null when the injected INotificationService is not a NotificationService. The
        /// null-conditional calls below then skip notification without raising an error.
        /// </summary>
        private readonly NotificationService _notificationService;

        public DesignEditorConsumer(Dalrivex.DesignAtoms.StorageServices.Notification.INotificationService notificationService)
        {
            _notificationService = notificationService as NotificationService;
        }

        public System.Threading.Tasks.Task Consume(ConsumeContext<IFontNotification> context)
        {
            var message = context.Message;
            // A null Dtos list passes null ids onward, not an empty array. The ids keep the order
            // of the DTOs.
            var ids = message.Dtos?.Select(x => x.Id).ToArray();
            _notificationService?.NotifyFontChanged(message.TenantId.ToString(), message.NotificationType, ids);
            // The event handlers run synchronously inside the Notify call, so they have finished
            // before the completed task is returned. An exception from a handler is thrown out of
            // Consume itself.
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task Consume(ConsumeContext<IDesignNotification> context)
        {
            var message = context.Message;
            var ids = message.Dtos?.Select(x => x.Id).ToArray();
            // The names line up with the ids by index. For Dtos [A, B], ids[1] and names[1] both
            // come from B.
            var names = message.Dtos?.Select(x => x.Name).ToArray();
            _notificationService?.NotifyPublicDesignChanged(message.TenantId.ToString(), message.NotificationType, ids, names);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task Consume(ConsumeContext<IPrivateDesignNotification> context)
        {
            var message = context.Message;
            var ids = message.Dtos?.Select(x => x.Id).ToArray();
            var names = message.Dtos?.Select(x => x.Name).ToArray();
            // In the private variant, the message's OwnerId becomes the userId argument, placed
            // just after the tenant id.
            _notificationService?.NotifyPrivateDesignChanged(message.TenantId.ToString(), message.OwnerId, message.NotificationType, ids, names);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task Consume(ConsumeContext<IImageNotification> context)
        {
            var message = context.Message;
            var ids = message.Dtos?.Select(x => x.Id).ToArray();
            _notificationService?.NotifyPublicImageChanged(message.TenantId.ToString(), message.NotificationType, ids);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task Consume(ConsumeContext<IPrivateImageNotification> context)
        {
            var message = context.Message;
            var ids = message.Dtos?.Select(x => x.Id).ToArray();
            _notificationService?.NotifyPrivateImageChanged(message.TenantId.ToString(), message.OwnerId, message.NotificationType, ids);
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
