/*
 * Severity of a notification, from Info up to Exception.
 */
namespace Dorrimex.Core.Notifications
{
    internal enum NotificationType
    {
        Info,
        Warning,
        Error,
        Exception,
    }
}
