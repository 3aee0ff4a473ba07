/*
 * Code-behind that only loads the component defined in its XAML markup.
 */
namespace Dorrimex.Views.Notifications
{
    public partial class NotificationView
    {
        public NotificationView()
        {
            InitializeComponent();
        }
    }
}
