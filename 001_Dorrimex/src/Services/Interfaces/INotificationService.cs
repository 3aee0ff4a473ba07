/*
 * Declares a notifier with overloads for a text message, an exception or any content. Each
 * overload takes an optional expiry and optional click and close callbacks.
 */
using Dorrimex.Core.Notifications;
using System;

namespace Dorrimex.Services.Interfaces
{
    interface INotificationService
    {
        bool InAppPlacement { get; set; }
        TimeSpan DefaultExpirationTime { get; set; }

        /// <summary>
        /// Notify("text") binds here rather than to the object overload, because string is the more
        /// specific match.
        /// </summary>
        void Notify(string message, string title = "", NotificationType type = NotificationType.Info, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null);
        void Notify(Exception ex, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null);
        void Notify(object content, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null);
    }
}
