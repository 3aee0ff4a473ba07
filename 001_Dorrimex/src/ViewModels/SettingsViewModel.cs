/*
 * Builds the settings window as a Caliburn.Micro conductor that holds several tab screens and
 * keeps one of them active. The constructor that takes services only stores them, and no tab
 * exists until OnInitializeAsync runs. Each tab is then built by its own factory method, which
 * passes that tab only the services it uses and sets its localized title. If CustomScreensInit is
 * set before initialization, only the named tabs are created, in the order given; otherwise all
 * six are added in a fixed order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Dorrimex.Core.FileTypes;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Settings;
using Caliburn.Micro;
using Dorrimex.Properties;
using ExcludeListViewModel = Dorrimex.ViewModels.Settings.ExcludeListViewModel;
using GeneralViewModel = Dorrimex.ViewModels.Settings.GeneralViewModel;

namespace Dorrimex.ViewModels
{
    internal sealed class SettingsViewModel : Conductor<IScreen>.Collection.OneActive
    {
        private readonly ILogger _logger;
        private readonly ILoggerConfigurator _loggerConfigurator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly IFileTypeManager _fileTypeManager;
        private readonly ISettingsService _settings;
        private readonly ICultureService _cultureService;
        private readonly IIntegrationService _integrationService;
        private readonly IUpdateService _updateService;
        private readonly IFilterService _filterService;
        private readonly INotificationService _notificationService;
        private readonly ILicense _license;

        /// <summary>
        /// Leaves every service field null and fills Items at once with a single General tab built
        /// by GeneralViewModel's parameterless constructor; DisplayName is not set here.
        /// </summary>
        public SettingsViewModel()
        {
            Items.Add(new GeneralViewModel
            {
                DisplayName = Resources.Settings_Tab_General
            });
        }

        /// <summary>
        /// Only stores the services; they are read later by the tab factory methods during
        /// initialization, so they must already be usable then.
        /// </summary>
        public SettingsViewModel(ILogger logger, ILoggerConfigurator loggerConfigurator, IEventAggregator eventAggregator, IWindowManager windowManager, IFileTypeManager fileTypeManager, ISettingsService settings, ICultureService cultureService, IIntegrationService integrationService, IUpdateService updateService, IFilterService filterService, INotificationService notificationService, ILicense license)
        {
            _logger = logger;
            _loggerConfigurator = loggerConfigurator;
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _fileTypeManager = fileTypeManager;
            _settings = settings;
            _cultureService = cultureService;
            _integrationService = integrationService;
            _updateService = updateService;
            _filterService = filterService;
            _notificationService = notificationService;
            _license = license;

            // The window title: no settings-title resource exists, so the resource whose text is
            // the plain word "Settings" (the feedback attachment's label) is used.
            DisplayName = Resources.Feedback_Attachment_Settings;
        }

        /// <summary>
        /// Read only in OnInitializeAsync, so it has to be assigned before the conductor is
        /// initialized. Names must match a case label exactly; unknown names are skipped without
        /// error and a repeated name adds a second tab. An empty array yields no tabs, while null
        /// yields all of them. For example, {"UpdateViewModel", "GeneralViewModel"} gives an Update
        /// tab followed by a General tab.
        /// </summary>
        public string[] CustomScreensInit { get; set; }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Null is the only value that selects the full default tab set.
            if (CustomScreensInit != null)
            {
                foreach (var title in CustomScreensInit)
                {
                    switch (title)
                    {
                        case "GeneralViewModel":
                            Items.Add(GeneralTab());
                            break;
                        case "ScanViewModel":
                            Items.Add(ScanTab());
                            break;
                        case "ExcludeListViewModel":
                            Items.Add(ExcludeListTab());
                            break;
                        case "FilterViewModel":
                            Items.Add(FilterTab());
                            break;
                        case "UpdateViewModel":
                            Items.Add(UpdateTab());
                            break;
                        case "AdvancedViewModel":
                            Items.Add(AdvancedTab());
                            break;
                    }
                }
            }
            else
            {
                // The array order is the tab order: General, Scan, Exclude list, Filters, Update,
                // Advanced.
                Items.AddRange(new[]
                {
                    GeneralTab(),
                    ScanTab(),
                    ExcludeListTab(),
                    FilterTab(),
                    UpdateTab(),
                    AdvancedTab()
                });
            }
        }

        /// <summary>
        /// Each factory call creates a new screen instance, so calling one twice gives two
        /// independent tabs.
        /// </summary>
        private IScreen GeneralTab()
        {
            return new GeneralViewModel(_settings, _cultureService, _windowManager)
            {
                DisplayName = Resources.Settings_Tab_General
            };
        }

        private IScreen ScanTab()
        {
            return new ScanViewModel(_eventAggregator, _settings, _license)
            {
                DisplayName = Resources.Settings_Tab_Scan
            };
        }

        private IScreen ExcludeListTab()
        {
            return new ExcludeListViewModel(_settings, _fileTypeManager, _windowManager)
            {
                DisplayName = Resources.Settings_Tab_ExcludeList
            };
        }

        private IScreen FilterTab()
        {
            return new FilterViewModel(_windowManager, _filterService)
            {
                DisplayName = Resources.Settings_Tab_Filters
            };
        }

        /// <summary>
        /// The Advanced tab is the only one that receives the logging, integration and notification
        /// services.
        /// </summary>
        private IScreen AdvancedTab()
        {
            return new AdvancedViewModel(_logger, _loggerConfigurator, _windowManager, _settings, _integrationService, _notificationService)
            {
                DisplayName = Resources.Settings_Tab_Advanced
            };
        }

        private IScreen UpdateTab()
        {
            return new UpdateViewModel(_settings, _updateService, _windowManager)
            {
                DisplayName = Resources.Settings_Tab_Update
            };
        }
    }
}
