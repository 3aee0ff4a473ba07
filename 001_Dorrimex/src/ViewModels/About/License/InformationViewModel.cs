/*
 * Builds the status text for the current license: an owner-and-validity summary, plus a colored
 * callout with a title and description. Both are computed once, in the constructor, into
 * properties that raise no change notification, so each instance is a snapshot. LicenseViewModel
 * creates a new one each time it shows it. With no product license the summary is skipped, but the
 * callout still appears and explains the missing or damaged license.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.About.License
{
    internal sealed class InformationViewModel : Screen
    {
        #region Members

        private readonly ILicense _license;

        #endregion

        #region Constructor

        public InformationViewModel() { }

        public InformationViewModel(ILicense license)
        {
            _license = license;

            SetSummary();
            SetCallout();
        }

        #endregion

        #region Properties

        public bool IsSummaryVisible { get; private set; }

        public bool IsCalloutVisible { get; private set; }

        public string LicenseSummary { get; private set; }

        public SolidColorBrush CalloutItemBrush { get; private set; }

        public SolidColorBrush CalloutBackground { get; private set; }

        public string CalloutTitle { get; private set; }

        public string CalloutDescription { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns early with no license, leaving LicenseSummary null and IsSummaryVisible false.
        /// </summary>
        public void SetSummary()
        {
            if (_license.ProductLicense == null) return;

            string ownerName = _license.ProductLicense.CustomerName;
            string ownerCompany = _license.ProductLicense.CustomerCompany;
            string ownerEmail = _license.ProductLicense.CustomerEmail;
            string estimatedOwner;

            // The owner is the first non-empty choice: name with company, then name, company,
            // email, and finally the generic licensee text. With name N and company C the owner
            // reads "N (C)".
            if (!string.IsNullOrEmpty(ownerName) && !string.IsNullOrEmpty(ownerCompany))
            {
                estimatedOwner = string.Format(Resources.Licensing_AppIsLicensedTo, ownerName + " (" + ownerCompany + ")");
            }
            else if (!string.IsNullOrEmpty(ownerName))
            {
                estimatedOwner = string.Format(Resources.Licensing_AppIsLicensedTo, ownerName);
            }
            else if (!string.IsNullOrEmpty(ownerCompany))
            {
                estimatedOwner = string.Format(Resources.Licensing_AppIsLicensedTo, ownerCompany);
            }
            else if (!string.IsNullOrEmpty(ownerEmail))
            {
                estimatedOwner = string.Format(Resources.Licensing_AppIsLicensedTo, ownerEmail);
            }
            else estimatedOwner = string.Format(Resources.Licensing_AppIsLicensedTo, Resources.Licensing_Licensee);

            // An expiration date is shown in the current culture's short date and time ("g"); no
            // date means the lifetime text.
            string estimatedValidity = _license.ProductLicense.ExpirationDate != null
                ? string.Format(Resources.Licensing_ValidBefore, _license.ProductLicense.ExpirationDate?.ToString("g"))
                : Resources.Licensing_ValidityLifetime;

            // Owner and validity go on separate lines.
            string licenseSummary = string.IsNullOrEmpty(estimatedOwner) ? estimatedValidity :
                estimatedOwner + Environment.NewLine + estimatedValidity;

            LicenseSummary = licenseSummary;
            IsSummaryVisible = true;
        }

        public void SetCallout()
        {
            string estimatedTitle, estimatedDesc;
            // Neutral brushes are the default; the branches below swap in alert or warning
            // brushes.
            var estimatedBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.A.Default");
            var estimatedFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Grey.50");

            // Magnitude of DaysLeft, so an expired license at -3 gives 3. With no license or a
            // null DaysLeft it is 0.
            var daysLeft = Math.Abs(_license.ProductLicense?.DaysLeft ?? 0);

            // With no license the status picks the title. Every branch here uses alert colors and
            // says the app fell back to the free edition.
            if (_license.ProductLicense == null)
            {
                estimatedBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.A.Alert");
                estimatedFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.Alert");
                
                switch (_license.Status)
                {
                    case LicenseStatus.NotFound:
                        estimatedTitle = Resources.Licensing_LicenseFileNotFound;
                        estimatedDesc = Resources.Licensing_AppDowngradedToFree;
                        break;
                    case LicenseStatus.Invalid:
                        estimatedTitle = Resources.Licensing_LicenseFileCorrupted;
                        estimatedDesc = Resources.Licensing_AppDowngradedToFree + " " + Resources.Licensing_DeleteLicenseAndReactivateApp;
                        break;
                    // Any other status, Error included, gets the unknown-file text.
                    default:
                        estimatedTitle = Resources.Licensing_LicenseFileUnknown;
                        estimatedDesc = Resources.Licensing_AppDowngradedToFree + " " + Resources.Licensing_DeleteLicenseAndReactivateApp;
                        break;
                }
            }
            else if (_license.ProductLicense.IsExpired)
            {
                // DaysLeft -1 gives 1 and reads as yesterday; -4 gives 4 and is formatted into the
                // days-ago text.
                estimatedTitle = daysLeft == 1
                    ? Resources.Licensing_LicenseExpiredYesterday
                    : string.Format(Resources.Licensing_LicenseExpiredDaysAgo, daysLeft);
                
                estimatedDesc = Resources.Licensing_AppDowngradedToFree + " " + Resources.Licensing_RecommendPurchase;
                estimatedBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.A.Alert");
                estimatedFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.Alert");
            }
            else
            {
                switch (_license.ProductLicense.Type)
                {
                    // Donation and Lifetime keep the neutral brushes.
                    case Calnovik.Shared.Licensing.ProductKeyType.Donation:
                        estimatedTitle = Resources.Licensing_DonationLicense;
                        estimatedDesc = Resources.Licensing_ThanksForDonation;
                        break;
                    case Calnovik.Shared.Licensing.ProductKeyType.Trial:
                        // The title uses the signed DaysLeft while the checks use daysLeft; for an
                        // active trial they match. A null DaysLeft also gives daysLeft 0 and shows
                        // the expires-today text.
                        estimatedTitle = daysLeft == 0
                            ? Resources.Licensing_LicenseExpiresToday
                            : string.Format(Resources.Licensing_TrialLicense, _license.ProductLicense.DaysLeft);

                        estimatedDesc = Resources.Licensing_AfterTrial_Desc;

                        // Five days or fewer switches to warning colors: 5 does, 6 keeps the
                        // defaults.
                        if (daysLeft <= 5)
                        {
                            estimatedBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.A.Warn");
                            estimatedFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.Warn");
                        }
                        break;
                    case Calnovik.Shared.Licensing.ProductKeyType.Annual:
                        estimatedTitle = daysLeft == 0
                            ? Resources.Licensing_LicenseExpiresToday
                            : string.Format(Resources.Licensing_SubscriptionDaysRemaining, _license.ProductLicense.DaysLeft);

                        // A null resource becomes an empty description rather than null.
                        estimatedDesc = Resources.Licensing_AfterSubscription_Desc ?? "";

                        if (daysLeft <= 5)
                        {
                            estimatedBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.A.Warn");
                            estimatedFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Block.Warn");
                        }

                        break;
                    case Calnovik.Shared.Licensing.ProductKeyType.Lifetime:
                        estimatedTitle = Resources.Licensing_LifetimeLicense;
                        estimatedDesc = Resources.Licensing_ValidityNotLimited;
                        break;
                    default:
                        // Any key type not listed throws, so a new ProductKeyType needs a case
                        // here.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Every branch that does not throw reaches here, so the callout is always visible.
            CalloutTitle = estimatedTitle;
            CalloutDescription = estimatedDesc;
            CalloutItemBrush = estimatedBrush;
            CalloutBackground = estimatedFillBrush;
            IsCalloutVisible = true;
        }

        #endregion
    }
}
