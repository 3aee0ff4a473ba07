/*
 * Backs a screen of sample controls: a list of fixed entries, a progress value fed by a timer, a
 * search input parsed through SearchSyntax, and methods that raise notifications, open a
 * notification window and show a validated dialog. Typing into InputString drives parsing, and the
 * parser's output and command list are copied into bound properties. The notification method reads
 * the title, message, type, exception and placement properties when it is called and passes them
 * to the notification service. Every setter raises a change only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Timers;
using System.Windows;
using JetBrains.Annotations;
using Dorrimex.Controls;
using Dorrimex.Core;
using Dorrimex.Core.Notifications;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

namespace Dorrimex.ViewModels
{
    /// <summary>
    /// Marks the class and its members as used, so inspections do not report members that are
    /// reached only by name through bindings.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal sealed class DalnonexViewModel : Screen
    {
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Replaced wholesale on every InputString change with the parser's current commands.
        /// </summary>
        public BindableCollection<SearchSyntaxCommand> SyntaxCommands { get; } = new BindableCollection<SearchSyntaxCommand>();
        /// <summary>
        /// Every value of NotificationType, for picking the type of a sample notification.
        /// </summary>
        public IEnumerable<NotificationType> NotificationTypes { get; } = Enum.GetValues(typeof(NotificationType)).Cast<NotificationType>();
        /// <summary>
        /// Twenty-eight rows: the same four name, type and size triples repeated seven times, so
        /// names and sizes recur.
        /// </summary>
        public BindableCollection<Entry> Entries { get; } = new BindableCollection<Entry>(new[]
        {
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537),
            new Entry("Test1", "File", 29323), new Entry("Test2", "Folder", 54755),
            new Entry("Test3", "Folder", 5435323), new Entry("Test4", "Unknown", 43537)
        });

        /// <summary>
        /// Row model whose setters notify only on change; Size and Extra compare with
        /// double.Equals, so NaN counts as equal to NaN. Extra is not set by the constructor and
        /// starts at 0.
        /// </summary>
        public class Entry : PropertyChangedBase
        {
            private string _name;
            private string _type;
            private double _size;
            private double _extra;

            public Entry(string name, string type, double size)
            {
                Name = name; Type = type; Size = size;
            }

            public string Name
            {
                get => _name;
                set
                {
                    if (value == _name) return;
                    _name = value;
                    NotifyOfPropertyChange("Name");
                }
            }

            public string Type
            {
                get => _type;
                set
                {
                    if (value == _type) return;
                    _type = value;
                    NotifyOfPropertyChange("Type");
                }
            }

            public double Size
            {
                get => _size;
                set
                {
                    if (value.Equals(_size)) return;
                    _size = value;
                    NotifyOfPropertyChange("Size");
                }
            }

            public double Extra
            {
                get => _extra;
                set
                {
                    if (value.Equals(_extra)) return;
                    _extra = value;
                    NotifyOfPropertyChange("Extra");
                }
            }
        }

        /// <summary>
        /// Leaves _searchSyntax and _notificationService null, so InputString and ShowNotification
        /// need the other constructor; no timer is started either.
        /// </summary>
        public DalnonexViewModel() { }

        public DalnonexViewModel(INotificationService notificationService)
        {
            // The parser is given a single command to recognize.
            _searchSyntax = new SearchSyntax(new[] { new ScSyntaxCommand() });
            _notificationService = notificationService;
            NotificationTitle = "Zalrevel";
            NotificationMessage =
                "This is a test message from zalrevel to inform you about something quite important.";

            var random = new Random();
            // System.Timers.Timer raises Elapsed every 1000 ms on a thread-pool thread, so
            // ProgressValue and its change notification are set off the UI thread; Next(0, 100)
            // yields 0 to 99 because the upper bound is exclusive.
            var timer = new Timer(1000) { };
            timer.Elapsed += (sender, args) => { ProgressValue = random.Next(0, 100); };
            timer.Start();
        }

        private int _manualProgressValue;
        public int ManualProgressValue
        {
            get => _manualProgressValue;
            set
            {
                if (value == _manualProgressValue) return;
                _manualProgressValue = value;
                NotifyOfPropertyChange(nameof(ManualProgressValue));
            }
        }

        private bool _isProgressIndeterminate;
        public bool IsProgressIndeterminate
        {
            get => _isProgressIndeterminate;
            set
            {
                if (value == _isProgressIndeterminate) return;
                _isProgressIndeterminate = value;
                NotifyOfPropertyChange(nameof(IsProgressIndeterminate));
            }
        }

        private int _progressValue;
        public int ProgressValue
        {
            get => _progressValue;
            // Private, so only the timer callback changes the value.
            private set
            {
                if (value == _progressValue) return;
                _progressValue = value;
                NotifyOfPropertyChange(nameof(ProgressValue));
            }
        }

        private string _inputString;
        public string InputString
        {
            get => _inputString;
            set
            {
                if (value == _inputString) return;
                _inputString = value;
                NotifyOfPropertyChange("InputString");

                // Parse must run before OutputString and Commands are read, since both are taken
                // from the parser afterwards; entering the same text again skips parsing because
                // of the early return.
                _searchSyntax.Parse(value);

                OutputString = _searchSyntax.OutputString;

                // Clear then AddRange, so the list mirrors exactly the commands from this parse.
                SyntaxCommands.Clear();
                SyntaxCommands.AddRange(_searchSyntax.Commands);
            }
        }

        private string _outputString;
        public string OutputString
        {
            get => _outputString;
            set
            {
                if (value == _outputString) return;
                _outputString = value;
                NotifyOfPropertyChange("OutputString");
            }
        }

        private string _notificationTitle;
        public string NotificationTitle
        {
            get => _notificationTitle;
            set
            {
                if (value == _notificationTitle) return;
                _notificationTitle = value;
                NotifyOfPropertyChange("NotificationTitle");
            }
        }

        private string _notificationMessage;
        public string NotificationMessage
        {
            get => _notificationMessage;
            set
            {
                if (value == _notificationMessage) return;
                _notificationMessage = value;
                NotifyOfPropertyChange("NotificationMessage");
            }
        }

        private NotificationType _notificationType;
        public NotificationType NotificationType
        {
            get => _notificationType;
            set
            {
                if (value == _notificationType) return;
                _notificationType = value;
                NotifyOfPropertyChange("NotificationType");
            }
        }

        private readonly SearchSyntax _searchSyntax;
        /// <summary>
        /// When true, ShowNotification sends an exception instead of the title and message.
        /// </summary>
        private bool _isException;
        public bool IsException
        {
            get => _isException;
            set
            {
                if (value == _isException) return;
                _isException = value;
                NotifyOfPropertyChange("IsException");
            }
        }

        /// <summary>
        /// Defaults to true and is copied onto the service at the start of each ShowNotification.
        /// </summary>
        private bool _inAppPlacement = true;
        public bool InAppPlacement
        {
            get => _inAppPlacement;
            set
            {
                if (value == _inAppPlacement) return;
                _inAppPlacement = value;
                NotifyOfPropertyChange("InAppPlacement");
            }
        }

        /// <summary>
        /// Opens a topmost, non-modal window half the main view's actual size, e.g. 600 by 400 for
        /// a 1200 by 800 view, hosting a NotificationArea and kept off the taskbar; does nothing
        /// when the view is not a Window.
        /// </summary>
        public void ShowWindowWithNotifications()
        {
            var mainWnd = GetView() as Window;
            if (mainWnd == null) return;
            var width = mainWnd.ActualWidth / 2;
            var height = mainWnd.ActualHeight / 2;
            var wnd = new Window { Topmost = true, Width = width, Height = height, ShowInTaskbar = false, Content = new NotificationArea() };
            wnd.Show();
        }

        public void ShowNotification()
        {
            // Set before Notify, so Notify sees the current placement choice.
            _notificationService.InAppPlacement = InAppPlacement;
            if (!IsException)
            {
                _notificationService.Notify(NotificationMessage, NotificationTitle, NotificationType);
            }
            else
            {
                // A fresh ArgumentException; title, message and type are not used on this path.
                _notificationService.Notify(new ArgumentException());
            }
        }

        public void ShowDialog()
        {
            // The window manager comes from Caliburn.Micro's IoC locator, not from the
            // constructor.
            var wm = IoC.Get<IWindowManager>();
            var vm = new DialogViewModel { Text = "Rename group", ShowTextBox = true, TextBoxContent = "New group name" };
            // The lambda reads vm.TextBoxContent each time it is called, so it checks the text as
            // edited; null, empty or whitespace-only text fails with "Cannot be empty".
            vm.TextBoxContentValidator = () => !string.IsNullOrWhiteSpace(vm.TextBoxContent) ? ValidationResult.Success : new ValidationResult("Cannot be empty");
            wm.ShowDialog(vm);
        }
    }
}
