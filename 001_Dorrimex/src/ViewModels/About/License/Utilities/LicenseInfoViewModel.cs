/*
 * Details dialog for the current license. It formats the key, type, dates, remaining days, seat
 * count and customer fields, and opens subscription, upgrade and restore-key web pages. Each
 * property reads the license when its binding is evaluated, and nothing raises change
 * notifications. The dialog therefore shows the state at the moment it opened. Missing values fall
 * back to the not-available text or to null.
 */
using System;
using Dorrimex.Framework;
using Dorrimex.Enums;
using Dorrimex.Framework.Converters;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Caliburn.Micro;
using Calnovik.Shared.Licensing;

namespace Dorrimex.ViewModels.About.License.Utilities
{
    internal sealed class LicenseInfoViewModel : Screen
    {
        #region Members

        private readonly ILicense _license;

        #endregion

        #region Constructor

        public LicenseInfoViewModel()
        {
            DisplayName = Resources.Licensing_LicenseInformation;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the display name is set too.
        /// </summary>
        public LicenseInfoViewModel(ILicense license) : this()
        {
            _license = license;
        }

        #endregion

        #region Properties

        public string ProductKeyHintFmt
        {
            get
            {
                // Without a key the full mask is shown. Otherwise characters 30 to 34 are kept,
                // which for a 35-character key is its last group, e.g. the mask followed by ABCDE.
                if (string.IsNullOrEmpty(_license.ProductLicense?.ProductKey)) return "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
                var keyPart1 = _license.ProductLicense.ProductKey.Substring(30, 5);
                return $"{"XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-"}{keyPart1}";
            }
        }

        public string ProductLicenseStatusFmt => _license.ProductLicense != null
            ? _license.ProductLicense.IsExpired ? Resources.Licensing_IsExpired : Resources.Licensing_IsActive
            : Resources.Licensing_Na;

        /// <summary>
        /// The converter turns the enum value into a localized name, with "ProductKeyType" as
        /// parameter and the current UI culture; a non-string result becomes null.
        /// </summary>
        public string ProductLicenseTypeFmt => _license.ProductLicense == null ? Resources.Licensing_Na : new EnumToResourceConverter().Convert(_license.ProductLicense.Type, null, "ProductKeyType", System.Threading.Thread.CurrentThread.CurrentUICulture) as string;

        public string ProductKeyCreationDateFmt => _license.ProductLicense?.ProductKeyCreationDate.ToString("g");

        public string ProductActivationDateFmt => _license.ProductLicense?.ActivationDate.ToString("g");

        public string ProductExpirationDateFmt => _license.ProductLicense?.ExpirationDate?.ToString("g");

        /// <summary>
        /// Expired licenses show the magnitude: DaysLeft -7 reads "7" plus the days text, beside
        /// the Expired label from RemainingOrExpired. A null DaysLeft gives null.
        /// </summary>
        public string ProductDaysRemainingOrExpiredFmt => _license.ProductLicense?.DaysLeft == null
            ? null
            : $"{(_license.ProductLicense.IsExpired ? Math.Abs(_license.ProductLicense.DaysLeft.Value) : _license.ProductLicense.DaysLeft)} {Resources.Licensing_Days}";

        public string RemainingOrExpired => _license.ProductLicense != null && _license.ProductLicense.IsExpired
            ? Resources.Licensing_Expired
            : Resources.Licensing_Remaining;

        public string ComputersCountFmt => _license.ProductLicense == null
            ? Resources.Licensing_Na
            : string.Format(Resources.Licensing_ForComputers, _license.ProductLicense?.Activations);

        public string CustomerNameFmt => !string.IsNullOrEmpty(_license.ProductLicense?.CustomerName)
            ? $"{_license.ProductLicense.CustomerName}"
            : Resources.Licensing_Na;

        public string CustomerCompanyFmt => !string.IsNullOrEmpty(_license.ProductLicense?.CustomerCompany)
            ? $"{_license.ProductLicense.CustomerCompany}"
            : Resources.Licensing_Na;

        public string CustomerEmailFmt => !string.IsNullOrEmpty(_license.ProductLicense?.CustomerEmail)
            ? $"{_license.ProductLicense.CustomerEmail}"
            : Resources.Licensing_Na;

        public bool CanShowSubscriptionDetails => _license.ProductLicense != null && _license.ProductLicense.Type == ProductKeyType.Annual;

        /// <summary>
        /// Caliburn.Micro pairs each CanX property with action method X to enable it. Subscription
        /// details apply only to annual keys. Upgrade applies to no license, donation or trial, and
        /// key restore to annual or lifetime.
        /// </summary>
        public bool CanGoToSubscriptionDetails => _license.ProductLicense != null && _license.ProductLicense.Type == ProductKeyType.Annual;

        public bool CanGoToUpgradeLicense => _license.ProductLicense == null || _license.ProductLicense.Type == ProductKeyType.Donation ||
                                             _license.ProductLicense.Type == ProductKeyType.Trial;

        public bool CanGoToRestoreProductKey => _license.ProductLicense != null &&
                                                (_license.ProductLicense.Type == ProductKeyType.Annual ||
                                                 _license.ProductLicense.Type == ProductKeyType.Lifetime);

        #endregion

        #region ActionMethods

        public void GoToSubscriptionDetails()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebSubscriptionDetails);
        }

        public void GoToUpgradeLicense()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebUpgrade);
        }

        public void GoToRestoreProductKey()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppWebRestoreKey);
        }

        #endregion
    }
}
