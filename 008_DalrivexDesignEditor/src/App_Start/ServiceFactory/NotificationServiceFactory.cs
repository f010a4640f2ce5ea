/*
 * Autofac factory method that ignores the component context and returns a new NotificationService
 * on every call, so nothing is resolved from the container.
 */
using Autofac;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignEditor.Code.Services.MassTransit;

namespace Dalrivex.DesignEditor.App_Start.ServiceFactory
{
    public class NotificationServiceFactory
    {
        public static INotificationService Create(IComponentContext context)
        {
            return new NotificationService();
        }
    }
}
