/*
 * Binds an advanced settings page to the settings service. Most properties read straight from the
 * store and write back only when the value differs, then raise a change notification for the view.
 * The three shell-integration toggles first ask the integration service to apply the change. If
 * that call returns false, they return without storing anything. The detailed-logging toggle maps
 * to a minimum log level, which is pushed to the logger configurator and then stored. The other
 * methods open modal dialogs, or open the current log file and its folder, and report failures
 * through the notification service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Settings.Utilities;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class AdvancedViewModel : Screen
    {
        /// <summary>
        /// Leaves every service field null, so only members that touch no service work on an
        /// instance built this way.
        /// </summary>
        public AdvancedViewModel()
        {
        }

        public AdvancedViewModel(
            ILogger logger,
            ILoggerConfigurator loggerConfigurator,
            IWindowManager windowManager,
            ISettingsService settings,
            IIntegrationService integrationService,
            INotificationService notificationService)
        {
            _logger = logger;
            _loggerConfigurator = loggerConfigurator;
            _windowManager = windowManager;
            _settings = settings;
            _integrationService = integrationService;
            _notificationService = notificationService;

            // Read once, here. The backing field starts false, so a true value raises
            // notifications for both this flag and SkipUacWarning. Later changes to the global
            // value are not seen.
            IsSkipUacWarnChangeable = Global.SkipUacAvailable;
        }

        /// <summary>
        /// Every ExeRunAction value, in the order Enum.GetValues returns them (sorted by underlying
        /// value), for the view to choose from.
        /// </summary>
        public IList<ExeRunAction> ExeRunActions { get; } = Enum.GetValues(typeof(ExeRunAction))
            .Cast<ExeRunAction>()
            .ToList();

        public ExeRunAction ExeRunAction
        {
            get => _settings.ExeRunAction;
            set
            {
                // Equality guard: re-selecting the current action neither writes the store nor
                // raises a notification.
                if (value == _settings.ExeRunAction) return;

                _settings.ExeRunAction = value;

                NotifyOfPropertyChange(nameof(ExeRunAction));
            }
        }

        public bool AddCmRun
        {
            get => _settings.ShellAddCmRun;
            set
            {
                if (value.Equals(_settings.ShellAddCmRun)) return;

                // The change is applied first. If the integration call returns false, the stored
                // setting keeps its old value and no notification is raised.
                if (!_integrationService.TrySetContextMenuRunOnFolder(value)) return;

                _settings.ShellAddCmRun = value;

                NotifyOfPropertyChange(nameof(AddCmRun));
            }
        }

        public bool AddCmRunOnDrive
        {
            get => _settings.ShellAddCmRunDrive;
            set
            {
                if (value.Equals(_settings.ShellAddCmRunDrive)) return;

                // Same order as AddCmRun: apply through the integration service, then store only
                // on success.
                if (!_integrationService.TrySetContextMenuRunOnDrive(value)) return;

                _settings.ShellAddCmRunDrive = value;

                NotifyOfPropertyChange(nameof(AddCmRunOnDrive));
            }
        }

        public bool IsSkipUacWarnChangeable
        {
            get => _isSkipUacWarnChangeable;
            private set
            {
                if (value == _isSkipUacWarnChangeable) return;

                _isSkipUacWarnChangeable = value;

                NotifyOfPropertyChange(nameof(IsSkipUacWarnChangeable));
                // The SkipUacWarning getter depends on this flag, so its binding has to be
                // refreshed too.
                NotifyOfPropertyChange(nameof(SkipUacWarning));
            }
        }

        public bool SkipUacWarning
        {
            // Reports false whenever the option can't be changed, even if the stored setting is
            // true.
            get => IsSkipUacWarnChangeable && _settings.SkipUacWarning;
            set
            {
                // While the option can't be changed, writes are dropped before the integration
                // service or the store is touched.
                if (!IsSkipUacWarnChangeable) return;

                if (value.Equals(_settings.SkipUacWarning)) return;

                if (!_integrationService.TrySetUacWarning(value)) return;

                _settings.SkipUacWarning = value;

                NotifyOfPropertyChange(nameof(SkipUacWarning));
            }
        }

        public bool WarnRecycleBinSilentlyEmptied
        {
            get => _settings.WarnRecycleBinSilentlyEmptied;
            set
            {
                if (value.Equals(_settings.WarnRecycleBinSilentlyEmptied)) return;

                _settings.WarnRecycleBinSilentlyEmptied = value;

                NotifyOfPropertyChange(nameof(WarnRecycleBinSilentlyEmptied));
            }
        }

        public bool EnableDetailedLogging
        {
            // Only exactly Debug reads as enabled; any other stored level reads as false.
            get => _settings.MinimumLogLevel == LogLevel.Debug;
            set
            {
                // The guard skips only enabling while already at Debug. Disabling always goes
                // through: a stored level of Warning set to false becomes Information in both the
                // configurator and the store, and a notification is raised.
                if (value && _settings.MinimumLogLevel == LogLevel.Debug) return;

                LogLevel minimumLogLevel = value ? LogLevel.Debug : LogLevel.Information;
                // The level is applied to the logger configurator before it is stored.
                _loggerConfigurator.SetMinimumLogLevel(minimumLogLevel);
                _settings.MinimumLogLevel = minimumLogLevel;

                NotifyOfPropertyChange(nameof(EnableDetailedLogging));
            }
        }

        public void ShowAppServiceUsageView()
        {
            // A new dialog view model is built on each call, sharing this screen's settings
            // service.
            _windowManager.ShowDialog(new AppServiceUsageViewModel(_settings));
        }

        public void ChangeProxySettings()
        {
            _windowManager.ShowDialog(new ProxyViewModel(_settings));
        }

        public void OpenLatestLog()
        {
            // The path comes from the logger. A missing file gives one error notification with an
            // empty second text, and the method stops before trying to open anything.
            string currentLogFilePath = _logger.GetCurrentLogFilePath();
            if (!System.IO.File.Exists(currentLogFilePath))
            {
                _notificationService.Notify(
                    Resources.Settings_Error_GetLogFilePath,
                    string.Empty, type: Core.Notifications.NotificationType.Error);
                return;
            }

            // A separate error text tells a failed open apart from a missing file.
            if (!FileSystemHelper.TryOpenFile(currentLogFilePath))
            {
                _notificationService.Notify(
                    Resources.Settings_Error_OpenLogFile,
                    string.Empty, type: Core.Notifications.NotificationType.Error);
            }
        }

        public void OpenLogsFolder()
        {
            // Same existence check as OpenLatestLog. It then opens the location of the log file
            // rather than the file itself.
            string currentLogFilePath = _logger.GetCurrentLogFilePath();
            if (!System.IO.File.Exists(currentLogFilePath))
            {
                _notificationService.Notify(
                    Resources.Settings_Error_GetLogFilePath,
                    string.Empty, type: Core.Notifications.NotificationType.Error);
                return;
            }

            if (!FileSystemHelper.TryOpenLocation(currentLogFilePath))
            {
                _notificationService.Notify(
                    Resources.Settings_Error_OpenLogLocation,
                    string.Empty, type: Core.Notifications.NotificationType.Error);
            }
        }

        private readonly ILogger _logger;
        private readonly ILoggerConfigurator _loggerConfigurator;
        private readonly IWindowManager _windowManager;
        private readonly ISettingsService _settings;
        private readonly IIntegrationService _integrationService;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// False until the constructor copies Global.SkipUacAvailable into it.
        /// </summary>
        private bool _isSkipUacWarnChangeable;
    }
}
