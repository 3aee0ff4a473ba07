/*
 * Holds a title and message for a notification view and keeps the injected notification service.
 * Ok and Cancel each only wait half a second.
 */
using System.Threading.Tasks;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Notifications
{
    internal sealed class NotificationViewModel : PropertyChangedBase
    {
        private readonly INotificationService _notificationService;

        public string Title { get; set; }

        public string Message { get; set; }

        public NotificationViewModel(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        /// <summary>
        /// Because the method is async void, a caller cannot await it, and control returns to the
        /// caller at the first await.
        /// </summary>
        public async void Ok()
        {
            await Task.Delay(500);
        }

        public async void Cancel()
        {
            await Task.Delay(500);
        }
    }
}
