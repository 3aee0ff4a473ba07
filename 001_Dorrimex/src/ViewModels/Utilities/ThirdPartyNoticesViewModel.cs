/*
 * Lists third-party licence entries loaded from the external licenses file and opens an entry's
 * repository link on request. Loading happens once in the constructor, and errors go to the
 * logger.
 */
using System;
using Dorrimex.Core;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Utilities
{
    // This view model is responsible for "Third Party Notices" view.
    internal sealed class ThirdPartyNoticesViewModel : Screen
    {
        /// <summary>
        /// Parameterless constructor; it chains with a null logger.
        /// </summary>
        public ThirdPartyNoticesViewModel()
            : this(null)
        {
        }

        public ThirdPartyNoticesViewModel(ILogger logger)
        {
            _logger = logger;

            DisplayName = Resources.About_ThirdPartyNotices;

            ExternalLicenses = new BindableCollection<ExternalLicenseInfo>();
            // Exceptions thrown while loading or adding the licences are caught and passed to the
            // logger instead of being rethrown.
            try
            {
                ExternalLicenses.AddRange(ExternalLicenseInfo.LoadLicenses(Global.ExternalLicensesFilePath));
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unable to load external licenses.");
            }
        }

        // ***********************

        public BindableCollection<ExternalLicenseInfo> ExternalLicenses { get; }

        // ***********************

        public void GoToRepository(ExternalLicenseInfo licenseInfo)
        {
            // Opens the repository link of the licence entry the view passes in.
            WebHelper.OpenHyperlink(licenseInfo.Repository);
        }

        private readonly ILogger _logger;
    }
}
