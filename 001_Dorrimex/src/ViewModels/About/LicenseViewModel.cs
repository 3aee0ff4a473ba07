/*
 * Licensing tab of the About window: a conductor that shows one child screen at a time, chosen
 * from the license status. Opening the tab makes that choice through Activate, and while the tab
 * is active each LicenseReloaded event repeats it. The header brush and edition visibility depend
 * on which child is active. The actions open details, swap in key entry, delete the license or
 * open web pages.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.About.License;
using Dorrimex.ViewModels.About.License.Utilities;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;
using Calnovik.Shared.Licensing;

namespace Dorrimex.ViewModels.About
{
    internal sealed class LicenseViewModel : Conductor<IScreen>.Collection.OneActive
    {
        #region Members

        private readonly ILicense _license;
        private readonly INotificationService _notificationService;
        private readonly IWindowManager _windowManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Without a license, only an empty activation screen is activated.
        /// </summary>
        public LicenseViewModel()
        {
            ActivateItemAsync(new ActivationViewModel());
        }

        public LicenseViewModel(ILicense license, INotificationService notificationService, IWindowManager windowManager)
        {
            _license = license;
            _notificationService = notificationService;
            _windowManager = windowManager;

            DisplayName = Resources.About_Tab_Licensing;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Green while the congratulations screen is active, yellow otherwise; refreshed by the
        /// blanket notification in Activate.
        /// </summary>
        public SolidColorBrush HeadGeometryFillBrush =>
            ActiveItem is CongratsViewModel
                ? (SolidColorBrush)Application.Current.FindResource("Brush.Logo.Green")
                : (SolidColorBrush)Application.Current.FindResource("Brush.Logo.Yellow");

        public string ProductEdition => _license.ProductEdition.ToString();

        public bool IsProductEditionVisible => !(ActiveItem is CongratsViewModel);

        public bool CanShowLicenseDetails => _license.ProductLicense != null;

        /// <summary>
        /// Enabled for Invalid and Error as well as IsPresent, so a damaged license file can also
        /// be removed.
        /// </summary>
        public bool CanDeleteLicense => _license.Status != LicenseStatus.NotFound;

        public bool CanGoToSubscriptionDetails => _license.ProductLicense != null && _license.ProductLicense.Type == ProductKeyType.Annual;

        public bool CanGoToUpgradeLicense =>
            _license.ProductLicense == null || _license.ProductLicense.Type == ProductKeyType.Donation ||
            _license.ProductLicense.Type == ProductKeyType.Trial;

        public bool CanGoToRestoreProductKey =>
            _license.ProductLicense != null && (_license.ProductLicense.Type == ProductKeyType.Annual ||
                                                 _license.ProductLicense.Type == ProductKeyType.Lifetime);

        #endregion

        #region Methods

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // Passing false means that opening the tab shows the information screen, not
            // congratulations, for an existing license.
            Activate(false);

            // Subscribed after the first choice and removed in OnDeactivateAsync, so reloads are
            // handled only while the tab is active.
            _license.LicenseReloaded += OnLicenseReloaded;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            _license.LicenseReloaded -= OnLicenseReloaded;
        }

        #endregion

        #region ActionMethods

        public void ShowLicenseDetails()
        {
            // Each call builds a fresh details dialog that reads the license as it is now.
            _windowManager.ShowDialog(new LicenseInfoViewModel(_license));
        }

        public void ChangeProductKey()
        {
            // Swaps in a new activation screen; the conductor deactivates the current child first.
            ActivateItemAsync(new ActivationViewModel(_license));
        }

        public void DeleteLicense()
        {
            var dialogViewModel = new DialogViewModel
            {
                Title = Resources.Licensing_Delete_Title,
                Text = Resources.Licensing_Delete_Desc,
                SubmitButtonName = Resources.Delete,
                DiscardButtonName = Resources.Cancel
            };

            // ShowDialog returns a nullable bool, and only true deletes. Cancel or closing the
            // dialog leaves the file alone.
            if (_windowManager.ShowDialog(dialogViewModel) == true)
            {
                _license.DeleteFromDisk();
            }
        }

        public void GoToUpgradeLicense()
        {
            WebHelper.OpenHyperlink(Enums.ExternalLinks.AppWebUpgrade);
        }

        public void GoToSubscriptionDetails()
        {
            WebHelper.OpenHyperlink(Enums.ExternalLinks.AppWebSubscriptionDetails);
        }

        public void GoToRestoreProductKey()
        {
            WebHelper.OpenHyperlink(Enums.ExternalLinks.AppWebRestoreKey);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// A reload after a change shows congratulations if the new license is present.
        /// </summary>
        private void OnLicenseReloaded(object sender, EventArgs e)
        {
            Activate(true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A present license shows congratulations only after a change and shows the details
        /// otherwise. Invalid and Error show the information screen, whose callout tells them apart.
        /// </summary>
        public void Activate(bool byLicenseChange)
        {
            switch (_license.Status)
            {
                case LicenseStatus.NotFound:
                    ActivateItemAsync(new ActivationViewModel(_license));
                    break;
                case LicenseStatus.Invalid:
                case LicenseStatus.Error:
                    ActivateItemAsync(new InformationViewModel(_license));
                    break;
                case LicenseStatus.IsPresent:
                    ActivateItemAsync(byLicenseChange ? (IScreen)new CongratsViewModel() : new InformationViewModel(_license));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // An empty property name tells bindings that every property changed, so the brush,
            // edition and all Can guards are re-read after the switch.
            NotifyOfPropertyChange(string.Empty);
        }

        #endregion
    }
}
