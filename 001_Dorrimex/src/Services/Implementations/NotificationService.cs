using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Dorrimex.Core.Notifications;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;

namespace Dorrimex.Services.Implementations
{
    /// <summary>
    /// Shows notifications stacked in a corner (<see cref="Position"/>): of the active window of
    /// the application when InAppPlacement is set and such a window is shown, else of the screen's
    /// work area, above every window. May be called from any thread, and before any window
    /// exists; a notification goes away when it is clicked or when its time runs out.
    /// </summary>
    internal sealed class NotificationService : INotificationService
    {
        private const double NotificationWidth = 320;
        private const double EdgeMargin = 12;

        private static readonly NotificationPosition Position = NotificationPosition.BottomRight;

        private readonly ILogger _logger;

        private Window _inAppHost;
        private Window _outsideHost;

        public NotificationService(ILogger logger)
        {
            _logger = logger;
        }

        public bool InAppPlacement { get; set; } = true;

        public TimeSpan DefaultExpirationTime { get; set; } = TimeSpan.FromSeconds(5);

        public void Notify(string message, string title = "", NotificationType type = NotificationType.Info, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null)
        {
            Notify(new NotificationContent { Title = title, Message = message, Type = type }, expirationTime, onClick, onClose);
        }

        public void Notify(Exception ex, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null)
        {
            Notify(new NotificationContent { Title = Resources.ErrorInfo_Title, Message = ex.Message, Type = NotificationType.Exception }, expirationTime, onClick, onClose);
        }

        /// <summary>
        /// Shows a NotificationContent as its title and message, and any other content as its
        /// view. A zero or negative expiration time keeps the notification until it is clicked.
        /// </summary>
        public void Notify(object content, TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null)
        {
            var expiration = expirationTime ?? DefaultExpirationTime;
            var inApp = InAppPlacement;

            try
            {
                Post(() => Show(content, expiration, inApp, onClick, onClose));
            }
            catch (Exception e)
            {
                // A process with no WPF to show it in keeps going without the notification.
                _logger.Warn(e, $"Unable to show notification \"{(content as NotificationContent)?.Message ?? content}\".");
            }
        }

        /// <summary>
        /// Queues the action on the dispatcher of the application; with no application there is
        /// nothing to show notifications in, and the action is dropped.
        /// </summary>
        private static void Post(System.Action action)
        {
            Application.Current?.Dispatcher.BeginInvoke(action);
        }

        private void Show(object content, TimeSpan expiration, bool inApp, Action onClick, Action onClose)
        {
            var owner = inApp
                ? Application.Current.Windows.OfType<Window>()
                      .Where(w => w.IsVisible && w != _inAppHost && w != _outsideHost)
                      .OrderByDescending(w => w.IsActive)
                      .FirstOrDefault()
                : null;

            Window host;
            if (owner == null)
            {
                host = _outsideHost ?? (_outsideHost = CreateHost(null));
            }
            else
            {
                // A host belongs to one owner; notifications for another one get a new host and
                // the old one closes when its last notification goes.
                if (_inAppHost == null || _inAppHost.Owner != owner)
                {
                    _inAppHost = CreateHost(owner);
                }

                host = _inAppHost;
            }

            AddItem(host, content, expiration, onClick, onClose);
        }

        private Window CreateHost(Window owner)
        {
            var host = new Window
            {
                Owner = owner,
                Topmost = owner == null,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = new StackPanel()
            };

            void Follow(object s, EventArgs e) => Place(host);
            host.SizeChanged += Follow;
            if (owner != null)
            {
                owner.LocationChanged += Follow;
                owner.SizeChanged += Follow;
            }

            host.Closed += (s, e) =>
            {
                if (owner != null)
                {
                    owner.LocationChanged -= Follow;
                    owner.SizeChanged -= Follow;
                }

                if (_inAppHost == host)
                {
                    _inAppHost = null;
                }

                if (_outsideHost == host)
                {
                    _outsideHost = null;
                }
            };

            return host;
        }

        /// <summary>
        /// Puts the host in its corner of the owner's client area, or of the work area when it has
        /// no owner; positions are in device-independent units.
        /// </summary>
        private static void Place(Window host)
        {
            var area = SystemParameters.WorkArea;
            var owner = host.Owner;
            if (owner != null && owner.WindowState != WindowState.Minimized && PresentationSource.FromVisual(owner) is PresentationSource source)
            {
                var topLeft = source.CompositionTarget.TransformFromDevice.Transform(owner.PointToScreen(new Point(0, 0)));
                area = new Rect(topLeft, new Size(owner.ActualWidth, owner.ActualHeight));
            }

            var left = Position == NotificationPosition.TopLeft || Position == NotificationPosition.BottomLeft;
            var top = Position == NotificationPosition.TopLeft || Position == NotificationPosition.TopRight;

            host.Left = left ? area.Left + EdgeMargin : area.Right - host.ActualWidth - EdgeMargin;
            host.Top = top ? area.Top + EdgeMargin : area.Bottom - host.ActualHeight - EdgeMargin;
        }

        private static void AddItem(Window host, object content, TimeSpan expiration, Action onClick, Action onClose)
        {
            var panel = (StackPanel)host.Content;
            var item = new Border
            {
                Width = NotificationWidth,
                Margin = new Thickness(0, 4, 0, 4),
                Padding = new Thickness(10, 8, 10, 8),
                Background = SystemColors.WindowBrush,
                BorderBrush = GetAccentBrush((content as NotificationContent)?.Type),
                BorderThickness = new Thickness(4, 1, 1, 1),
                Child = CreateView(content)
            };

            DispatcherTimer timer = null;

            void Close()
            {
                if (!panel.Children.Contains(item))
                {
                    return;
                }

                timer?.Stop();
                panel.Children.Remove(item);
                onClose?.Invoke();

                if (panel.Children.Count == 0)
                {
                    host.Close();
                }
            }

            item.MouseLeftButtonUp += (s, e) =>
            {
                onClick?.Invoke();
                Close();
            };

            if (expiration > TimeSpan.Zero)
            {
                timer = new DispatcherTimer { Interval = expiration };
                timer.Tick += (s, e) => Close();
                timer.Start();
            }

            // Stacked from the edge the notifications are anchored to.
            if (Position == NotificationPosition.TopLeft || Position == NotificationPosition.TopRight)
            {
                panel.Children.Insert(0, item);
            }
            else
            {
                panel.Children.Add(item);
            }

            if (!host.IsVisible)
            {
                host.Show();
            }
        }

        private static UIElement CreateView(object content)
        {
            if (content is NotificationContent notification)
            {
                var panel = new StackPanel();
                if (!string.IsNullOrEmpty(notification.Title))
                {
                    panel.Children.Add(new TextBlock { Text = notification.Title, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
                }

                panel.Children.Add(new TextBlock { Text = notification.Message, TextWrapping = TextWrapping.Wrap });
                return panel;
            }

            var view = ViewLocator.LocateForModel(content, null, null);
            ViewModelBinder.Bind(content, view, null);
            return view;
        }

        private static Brush GetAccentBrush(NotificationType? type)
        {
            switch (type)
            {
                case NotificationType.Warning:
                    return Brushes.Orange;
                case NotificationType.Error:
                case NotificationType.Exception:
                    return Brushes.Firebrick;
                default:
                    return SystemColors.HighlightBrush;
            }
        }
    }
}
