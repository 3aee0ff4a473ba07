/*
 * Backs the donation screen: it sets the localized title and opens whichever external link the
 * view passes in, using the shared hyperlink helper.
 */
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class DonateViewModel : Screen
    {
        public DonateViewModel() {
            
            this.DisplayName = Resources.Donate_Title;
        }

        /// <summary>
        /// Opens one of the DonatePayPal* links.
        /// </summary>
        public void OpenDonationLink(ExternalLinks link)
        {
            WebHelper.OpenHyperlink(link);
        }
    }
}
