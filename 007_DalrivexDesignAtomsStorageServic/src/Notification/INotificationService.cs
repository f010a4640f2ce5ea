/*
 * Change events for five asset kinds: fonts, public and private images, and public and private
 * designs. Each event has its own argument type.
 */
using System;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;

namespace Dalrivex.DesignAtoms.StorageServices.Notification
{
    public interface INotificationService
    {
        event EventHandler<FontChangedEventArgs> FontChanged;
        event EventHandler<PublicImageChangedEventArgs> PublicImageChanged;
        event EventHandler<PrivateImageChangedEventArgs> PrivateImageChanged;
        event EventHandler<PublicDesignChangedEventArgs> PublicDesignChanged;
        event EventHandler<PrivateDesignChangedEventArgs> PrivateDesignChanged;
    }
}
