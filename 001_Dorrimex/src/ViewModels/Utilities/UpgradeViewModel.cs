/*
 * Drives the upgrade and activation prompt, which can appear at startup or be opened later. The
 * parameterless constructor resolves the license and persistent-setting services from the IoC
 * container and marks the screen as a startup one, which centers its window and shows it in the
 * taskbar. The "hide activation window" choice is read from and written back to persistent storage
 * under a single key. Each upgrade path closes this screen and opens the About dialog preset to
 * the license screen, passing startup window settings only when IsStartup is true.
 */
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Caliburn.Micro;
using Dorrimex.Services.Interfaces;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class UpgradeViewModel : Screen
    {
        private readonly ILicense _license;
        private readonly IPersistentService _persistentService;
        private bool _isStartup;
        private bool _hideActivationWindow;
        
        public UpgradeViewModel()
            : this(IoC.Get<ILicense>(), IoC.Get<IPersistentService>())
        {
            // startup
            this.IsStartup = true;
        }

        public UpgradeViewModel(ILicense license, IPersistentService persistentService)
        {
            _license = license;
            _persistentService = persistentService;
            // Loaded once here; later changes go through HideActivationWindow.
            _hideActivationWindow = _persistentService.GetValue<bool>("startup.hideActivationWindow").Value;
        }
        
        public bool IsStartup
        {
            get => _isStartup;
            set
            {
                if (value == _isStartup)
                {
                    return;
                }
                _isStartup = value;
                NotifyOfPropertyChange();
            }
        }

        public bool HideActivationWindow
        {
            get => _hideActivationWindow;
            set
            {
                if (value == _hideActivationWindow)
                {
                    return;
                }
                _hideActivationWindow = value;
                // Written at once, under the same key the constructor reads, so the choice lasts
                // across restarts.
                _persistentService.SetValue("startup.hideActivationWindow", value);
                NotifyOfPropertyChange();
            }
        }

        public void ShowLicenseActivationView()
        {
            // Closing is started but not awaited, so the About dialog opens right away.
            this.TryCloseAsync();

            // The ExpandoObject is a property bag of Window settings for the window manager;
            // outside startup, null is passed and the dialog uses its default placement.
            dynamic settings = new System.Dynamic.ExpandoObject();
            settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            settings.ShowInTaskbar = true;
            AboutViewModel aboutViewModel = IoC.Get<AboutViewModel>();
            // Tells the About view model to open directly on its license screen.
            aboutViewModel.CustomScreensInit = new[] { "LicenseViewModel" };
            IoC.Get<IWindowManager>().ShowDialog(aboutViewModel, null, IsStartup ? settings : null);
        }

        public void StartTrial()
        {
            // Activates the trial key and then opens the license screen; the activation task is
            // not awaited, so the screen opens without waiting for it.
            _license.ActivateProductKeyAsync("TRIAL");
            ShowLicenseActivationView();
        }

        public void GoToUpgradeLicense()
        {
            // Moves on to the activation view only when the browser link actually opened.
            if (WebHelper.OpenHyperlink(ExternalLinks.AppWebUpgrade))
            {
                ShowLicenseActivationView();
            }
        }

        public void GoToRestoreProductKey()
        {
            if (WebHelper.OpenHyperlink(ExternalLinks.AppWebRestoreKey))
            {
                ShowLicenseActivationView();
            }
        }

        public void GoToEula()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebEula);
        }

        public void GoToPrivacyPolicy()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebPrivacy);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // on startup, center the window and show it in the taskbar
            if (IsStartup)
            {
                if (view is Window window)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // SetCurrentValue changes the value without replacing any binding on
                    // ShowInTaskbar.
                    window.SetCurrentValue(Window.ShowInTaskbarProperty, true);
                }
            }
        }
    }
}
