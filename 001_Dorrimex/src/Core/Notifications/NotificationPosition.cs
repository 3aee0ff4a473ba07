/*
 * Screen corner where a notification appears; TopLeft is the zero value.
 */
namespace Dorrimex.Core.Notifications
{
    internal enum NotificationPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
