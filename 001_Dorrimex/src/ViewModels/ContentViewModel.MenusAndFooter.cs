using System;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using System.Windows;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework.Extensions;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Content;
using Caliburn.Micro;
using Zalrevel.Behaviors;
using Calnovik.Client.Licensing;
using Calnovik.Shared.Reporting;
using DialogViewModel = Dorrimex.ViewModels.Utilities.DialogViewModel;
using ExclusionsViewModel = Dorrimex.ViewModels.Utilities.ExclusionsViewModel;
using FeedbackViewModel = Dorrimex.ViewModels.Utilities.FeedbackViewModel;
using ReleaseNotesViewModel = Dorrimex.ViewModels.Utilities.ReleaseNotesViewModel;

namespace Dorrimex.ViewModels
{
    #region ContentViewModel

    internal sealed partial class ContentViewModel
    {
        #region Properties

        /// <summary>
        /// Text for the licence footer, or null when the licence has no day count so the footer has
        /// nothing to show.
        /// </summary>
        public string LicenseDescFmt
        {
            get
            {
                if (_license.ProductLicense?.DaysLeft != null)
                {
                    // DaysLeft can be negative once expired, so the absolute value gives a count
                    // usable in both messages; -3 becomes "3 days ago".
                    var days = Math.Abs(_license.ProductLicense.DaysLeft.Value);
                    if (_license.ProductLicense.IsExpired)
                    {
                        // A single day past expiry gets its own wording instead of a count of 1.
                        return days == 1
                            ? Resources.Licensing_LicenseExpiredYesterday
                            : string.Format(Resources.Licensing_LicenseExpiredDaysAgo, days);
                    }
                    // Zero days left means the licence ends today, which has its own message
                    // instead of "0 days remaining".
                    return days == 0
                        ? Resources.Licensing_LicenseExpiresToday
                        : string.Format(Resources.Licensing_DaysRemaining, days);
                }
                return null;
            }
        }

        private string _currentLocation;
        public string CurrentLocation
        {
            get => _currentLocation;
            // Null or empty falls back to the disk name, so the location label is never blank. The
            // equality check compares against the raw value, so setting null again after a
            // fallback still runs the setter.
            set
            {
                if (value == _currentLocation)
                {
                    return;
                }
                _currentLocation = value;

                if (string.IsNullOrEmpty(_currentLocation))
                {
                    _currentLocation = Disk.Name;
                }

                NotifyOfPropertyChange(nameof(CurrentLocation));
            }
        }

        /// <summary>
        /// The exclusions dialog is only offered when the collector has at least one exclusion.
        /// </summary>
        public bool CanShowExclusionsView => _collector.Exclusions.Any();



        public IStartupArgs StartupArgs { get; }

        public ITaskbarService TaskbarService { get; set; }

        #endregion

        #region Methods

        public void RefreshIndicators() => _collector.RefreshDataSummary();

        #region Update methods

        public void RestartToInstallUpdate() => _updateService.RestartToInstallUpdate();

        public void ShowReleaseNotes()
        {
            var vm = new ReleaseNotesViewModel(_logger, _updateService.UpdateMetadata);
            IoC.Get<IWindowManager>().ShowDialog(vm);
        }

        #endregion

        #region Window methods

        /// <summary>
        /// Asks for confirmation first; any result other than true, including a closed dialog,
        /// keeps this window open.
        /// </summary>
        public void ReturnToNewScan()
        {
            var dialog = new DialogViewModel
            {
                Title = Resources.Main_NewScan_Title, Text = Resources.Main_NewScan_Desc,
                SubmitButtonName = Resources.Main_NewScan_NewScan, DiscardButtonName = Resources.Cancel
            };
            var result = _windowManager.ShowDialog(dialog);
            if (result != true) return;

            // The new scan window must not reuse the startup arguments, or it would rescan the
            // same target straight away; it keeps the mode this window was opened from.
            var mainVm = IoC.Get<MainViewModel>();
            mainVm.UseStartupArgs = false;
            mainVm.UseAdvancedMode = _fromAdvancedMode;
            _windowManager.ShowWindow(mainVm);
            // The replacement window is shown before this one closes, so the application always
            // has an open window.
            TryCloseAsync();
        }

        public void ShowExclusionsView() => _windowManager.ShowDialog(new ExclusionsViewModel(_collector.Exclusions));

        public void OpenRecycleBin() => RecycleBin?.Open();

        public void EmptyRecycleBin() => _collector.EmptyRecycleBin();

        #region Sharing Menu

        #region About Menu

        public void ShowAbout()
        {
            var vm = IoC.Get<AboutViewModel>();
            _windowManager.ShowDialog(vm);
        }

        /// <summary>
        /// Opens the About dialog straight on its licence screen instead of its default page.
        /// </summary>
        public void ShowLicense()
        {
            var vm = IoC.Get<AboutViewModel>();
            vm.CustomScreensInit = new[] { "LicenseViewModel" };
            IoC.Get<IWindowManager>().ShowDialog(vm);
        }

        #endregion

        #region Settings Menu

        public void ShowSettings()
        {
            var vm = IoC.Get<SettingsViewModel>();
            _windowManager.ShowDialog(vm);
        }

        #endregion

        #region Feedback Menu

        public void ShowFeedback()
        {
            var vm = IoC.Get<FeedbackViewModel>();
            _windowManager.ShowDialog(vm);
        }

        /// <summary>
        /// Same feedback dialog as ShowFeedback, preset to a problem report.
        /// </summary>
        public void ShowProblemFeedback()
        {
            var vm = IoC.Get<FeedbackViewModel>();
            vm.ReportType = FeedbackReportType.Problem;
            _windowManager.ShowDialog(vm);
        }

        #endregion

        #endregion

        #endregion

        #region Footer

        private bool _isUpdateBlockVisible;
        public bool IsUpdateBlockVisible
        {
            get => _isUpdateBlockVisible;
            set
            {
                if (value == _isUpdateBlockVisible) return;
                _isUpdateBlockVisible = value;
                NotifyOfPropertyChange(nameof(IsUpdateBlockVisible));
            }
        }

        #region Settings Menu

        /// <summary>
        /// Stored directly in the settings service, so the change persists beyond this window.
        /// </summary>
        public GridViewDensity GridViewDensity
        {
            get => _settings.GridViewDensity;
            set
            {
                if (value == _settings.GridViewDensity) return;
                _settings.GridViewDensity = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsGridlinesVisible
        {
            get => _settings.ShowGridLines;
            set
            {
                if (value == _settings.ShowGridLines) return;
                _settings.ShowGridLines = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion

        #endregion

        public DiskElement Disk { get; }

        public RecycleBinElement RecycleBin { get; }

        /// <summary>
        /// Starts visible and can only be changed from inside this class.
        /// </summary>
        private bool _isSharedSettingsVisible = true;
        public bool IsSharedSettingsVisible
        {
            get => _isSharedSettingsVisible;
            private set
            {
                if (value == _isSharedSettingsVisible) return;
                _isSharedSettingsVisible = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion
    }

    #endregion
}
