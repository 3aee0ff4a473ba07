using System.Windows.Controls;

namespace Dorrimex.Controls
{
    /// <summary>
    /// The empty area of the developer screen's test window: in-app notifications are placed in
    /// the corner of the active window, so they show inside the window that holds this area.
    /// </summary>
    public class NotificationArea : Grid
    {
    }
}
