using System;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using Dorrimex.Core;
using Dorrimex.ViewModels.Utilities;

namespace Dorrimex.ViewModels.About
{
    internal sealed class DescriptionViewModel : Screen
    {
        private readonly IWindowManager _windowManager;

        #region Constructor

        /// <summary>
        /// Chains with both services null, so UpdateChannelName ends up null.
        /// </summary>
        public DescriptionViewModel() : this(null, null) { }

        public DescriptionViewModel(IUpdateService updateService, IWindowManager windowManager)
        {
            _windowManager = windowManager;

            DisplayName = Resources.About_Tab_About;

            // FindResource searches the application's resources and throws if the key is missing.
            HeadGeometryFillBrush = (SolidColorBrush)Application.Current.FindResource("Brush.Logo.Default");

            // The null-conditional cuts off the whole chain, so a missing service gives null
            // rather than an exception.
            UpdateChannelName = updateService?.CurrentUpdateChannel.Name.ToLower();
            // Wraps the lower-cased resource text in parentheses, e.g. "Release Notes" becomes
            // "(release notes)".
            ReleaseNotesFmt = "(" + Resources.Update_ReleaseNotes.ToLower() + ")";
        }

        #endregion

        #region Properties

        public SolidColorBrush HeadGeometryFillBrush { get; }

        public string ReleaseNotesFmt { get; }

        public string UpdateChannelName { get; }

        public string FriendlyVersion => Global.FriendlyVersion;

        public string Copyright => Global.Copyright;

        #endregion

        #region ActionMethods

        public void ShowReleaseNotesView()
        {
            // No update metadata: the run-time constructor shows the changelog and logs a failed read.
            var viewModel = new ReleaseNotesViewModel(IoC.Get<ILogger>(), null);
            _windowManager.ShowDialog(viewModel);
        }

        public void ShowEulaView()
        {
            // Resolved from the container on each call, unlike DonateViewModel below, which is
            // created directly.
            _windowManager.ShowDialog(IoC.Get<EulaViewModel>());
        }

        public void ShowThirdPartyNoticesView()
        {
            _windowManager.ShowDialog(IoC.Get<ThirdPartyNoticesViewModel>());
        }

        public void ShowDonateView()
        {
            _windowManager.ShowDialog(new DonateViewModel());
        }

        #endregion
    }
}
