/*
 * Hosts the main screen as a Caliburn.Micro conductor over three tab view models, with one active
 * at a time. The constructor builds the tabs in a fixed order that the default-view switch relies
 * on. Initialization makes the view the application's main window and syncs the update banner with
 * the current status. Each activation subscribes to the event aggregator and the update service's
 * status event, and each deactivation removes both, so the two sides must stay balanced.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Windows;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Content;
using Caliburn.Micro;

namespace Dorrimex.ViewModels
{
    #region ContentViewModel

    internal sealed partial class ContentViewModel : Conductor<TabViewModel>.Collection.OneActive
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly ICollector _collector;

        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;

        private readonly DefaultView _defaultView;
        private readonly bool _fromAdvancedMode;

        private readonly ILicense _license;

        /// <summary>
        /// Also read by the pane partial for the window-centering options.
        /// </summary>
        private readonly ISettingsService _settings;
        private readonly IUpdateService _updateService;

        #endregion

        #region Constructors

        /// <summary>
        ///     This Constructor is for designer only!
        /// </summary>
        public ContentViewModel()
        {
            // Fills the bound properties with drive C: data and no services.
            Disk = new DiskElement(new DriveInfo("C:\\"));
            RecycleBin = new RecycleBinElement(new RecycleBinInfo("C:\\"));
            CurrentLocation = Disk.Name;
            ActivateItemAsync(new TopViewModel { DisplayName = Resources.Tab_TopFiles });
            IsPaneOpen = true;
            IsUpdateBlockVisible = true;
        }

        public ContentViewModel(
            ILogger logger,
            IStartupArgs startupArgs,
            ICollector collector,
            IWindowManager windowManager,
            IEventAggregator eventAggregator,
            ITaskbarService taskbarService,
            DefaultView defaultView,
            bool fromAdvancedMode,
            ILicense license,
            ISettingsService settings,
            IFilterService filterService,
            INotificationService notificationService,
            IUpdateService updateService)
        {
            DisplayName = "Dorrimex";

            // Disk, recycle bin and the starting location all come from the collector, and the
            // location is the disk's name.
            Disk = collector.Disk;
            RecycleBin = collector.RecycleBin;
            CurrentLocation = collector.Disk.Name;
            StartupArgs = startupArgs;
            TaskbarService = taskbarService;

            _logger = logger;
            _collector = collector;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _defaultView = defaultView;
            _fromAdvancedMode = fromAdvancedMode;
            _license = license;
            _settings = settings;
            _updateService = updateService;

            // Order matters: OnActivateAsync maps Top, Content and Duplicates to indices 0, 1 and
            // 2. Each tab receives the result of its own MakeUiCollection call.
            Items.Add(new TopViewModel(eventAggregator, windowManager, collector, license, settings,
                    notificationService, filterService.MakeUiCollection())
                { DisplayName = Resources.Tab_TopFiles });
            Items.Add(new ExplorerViewModel(eventAggregator, windowManager, collector, license, settings,
                    notificationService, filterService.MakeUiCollection())
                { DisplayName = Resources.Tab_Contents });
            // Only the duplicates tab also takes the logger and the taskbar service.
            Items.Add(new DuplicatesViewModel(_logger, eventAggregator, windowManager, collector, license, settings,
                    notificationService, filterService.MakeUiCollection(), TaskbarService)
                { DisplayName = Resources.Tab_Duplicates });
        }

        #endregion

        #region Methods

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // If the view is not a Window, the as-cast yields null and MainWindow is set to null.
            Application.Current.MainWindow = GetView() as Window;

            // The handler ignores its arguments, so nulls are passed to set the update banner from
            // the current status before any event arrives.
            OnUpdateStatusChanged(null, null);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Paired with Unsubscribe in OnDeactivateAsync; handlers run on the publishing thread.
            _eventAggregator.SubscribeOnPublishedThread(this);

            // Removed again on deactivation, so each activation adds one handler that the next
            // deactivation takes away.
            _updateService.UpdateStatusChanged += OnUpdateStatusChanged;

            // The default tab is opened on the first activation only; later ones keep the tab the
            // user chose. An unknown default view throws instead of leaving no tab active.
            if (ActiveItem != null) return;
            switch (_defaultView)
            {
                case DefaultView.Top:
                    ActivateItemAsync(Items[0]);
                    break;

                case DefaultView.Content:
                    ActivateItemAsync(Items[1]);
                    break;

                case DefaultView.Duplicates:
                    ActivateItemAsync(Items[2]);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(DefaultView), _defaultView, null);
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            _eventAggregator.Unsubscribe(this);

            _updateService.UpdateStatusChanged -= OnUpdateStatusChanged;
        }

        private void OnUpdateStatusChanged(object sender, EventArgs args)
        {
            // Shown only in the ReadyToInstall state; any other status hides it.
            IsUpdateBlockVisible = _updateService.UpdateStatus == Dorrimex.Core.Update.UpdateStatus.ReadyToInstall;
        }

        #endregion
    }

    #endregion
}
