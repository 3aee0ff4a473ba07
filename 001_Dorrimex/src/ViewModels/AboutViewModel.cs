using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.About;
using Caliburn.Micro;

namespace Dorrimex.ViewModels
{
    /// <summary>
    /// Conductor of the About window's tabs: the description and the licence. As in
    /// SettingsViewModel, the tabs are built in OnInitialize, so CustomScreensInit set after
    /// construction still takes effect.
    /// </summary>
    internal sealed class AboutViewModel : Conductor<IScreen>.Collection.OneActive
    {
        private readonly IUpdateService _updateService;
        private readonly IWindowManager _windowManager;
        private readonly ILicense _license;
        private readonly INotificationService _notificationService;

        public AboutViewModel(IUpdateService updateService, IWindowManager windowManager, ILicense license, INotificationService notificationService)
        {
            _updateService = updateService;
            _windowManager = windowManager;
            _license = license;
            _notificationService = notificationService;

            DisplayName = Resources.About;
        }

        /// <summary>
        /// Type names of the tabs to show, in display order; null shows every tab. Must be set
        /// before the screen is initialized.
        /// </summary>
        public string[] CustomScreensInit { get; set; }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            if (CustomScreensInit != null)
            {
                // Callers name only the licence tab.
                foreach (var name in CustomScreensInit)
                {
                    if (name == nameof(LicenseViewModel))
                    {
                        Items.Add(LicenseTab());
                    }
                }
            }
            else
            {
                Items.AddRange(new[] { DescriptionTab(), LicenseTab() });
            }

            // The first tab is the one shown when the window opens.
            await ActivateItemAsync(Items.FirstOrDefault(), cancellationToken);
        }

        private IScreen DescriptionTab()
        {
            return new DescriptionViewModel(_updateService, _windowManager);
        }

        private IScreen LicenseTab()
        {
            return new LicenseViewModel(_license, _notificationService, _windowManager);
        }
    }
}
