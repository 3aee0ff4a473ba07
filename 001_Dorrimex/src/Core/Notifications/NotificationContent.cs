/*
 * Data holder for a notification's title, message text and type.
 */
namespace Dorrimex.Core.Notifications
{
    internal sealed class NotificationContent
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public NotificationType Type { get; set; }
    }
}
