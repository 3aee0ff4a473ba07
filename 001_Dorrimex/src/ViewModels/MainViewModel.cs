/*
 * Drives the main window's flow from choosing what to scan, through the scan itself, to handing
 * the results to a content window. Disk checkboxes and folder pickers feed a shared
 * ScanSourceCollection. Its change event pushes the selections back onto the disk lists, so
 * checkboxes and sources stay in step. ViewMode decides which controls are enabled, and every
 * assignment to it also resizes the window through SetWindowMode. Scan collects files on a worker
 * thread and can optionally look for duplicates, reporting progress through bound properties and
 * the taskbar. It then opens a ContentViewModel and closes this screen, or shows a no-files
 * message. Activation subscribes to settings and update events and deactivation removes them, and
 * deactivation also saves the chosen folders under "scanSources" for the next construction to
 * reload.
 */
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Core.FileTypes;
using Dorrimex.Core.Messages;
using Dorrimex.Core.ScanSources;
using Dorrimex.Core.Update;
using Dorrimex.Framework;
using Dorrimex.Framework.Conditions;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Framework.Utils;
using Dorrimex.Framework.Validation;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Dorrimex.Views;
using Caliburn.Micro;
using JetBrains.Annotations;
using Calnovik.Client.Licensing;
using Calnovik.Shared.Reporting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shell;
using Dorrimex.Enums;
using Dorrimex.Framework.Extensions;
using Dorrimex.Properties;
using DefaultView = Dorrimex.Enums.DefaultView;

namespace Dorrimex.ViewModels;

/// <summary>
/// Gets LicenseReloadedMessage through the event aggregator subscription made at the end of the
/// service constructor.
/// </summary>
internal sealed class MainViewModel : ValidatableScreen, IShell, IHandle<LicenseReloadedMessage>
{
    #region Fields

    private readonly ILogger _logger;
    private readonly IEventAggregator _eventAggregator;
    private readonly IWindowManager _windowManager;
    private readonly ILicense _license;
    private readonly IFileTypeManager _fileTypeManager;
    private readonly ISettingsService _settings;
    private readonly ICollector _collector;
    private readonly IFilterService _filterService;
    private readonly IUpdateService _updateService;
    private readonly IPersistentService _persistentService;

    private string _scanningMessage;
    private bool _isNoFilesFound;
    private bool _findDuplicates;
    private string _scanningStage;
    private MainViewMode _viewMode;
    private string _scanningDiskName;
    private double _scanningPercent;
    private bool _isScanningIntermediate;
    /// <summary>
    /// Scan replaces this with a new source each time, and StopScan cancels whichever one is
    /// current, so a stop request only reaches the scan in progress.
    /// </summary>
    private CancellationTokenSource _cts;
    private bool _isUpdateBlockVisible;
    private string _scanningDiskEngine;
    private bool _showScanningBadge;
    #endregion

    #region Constructors

    /// <summary>
    /// Builds an instance with no injected services. Both disk lists come straight from
    /// DiskElement.GetDisks, and one folder source with a fixed path is seeded. Fields such as
    /// _license and _settings stay null here.
    /// </summary>
    public MainViewModel()
    {
        DiskElement[] disks = DiskElement.GetDisks();

        Disks = new BindableCollection<SelectableItem<DiskElement>>(disks.Select(x => new SelectableItem<DiskElement>(x)));
        AdvancedDisks = new BindableCollection<SelectableItem<DiskElement>>(disks.Select(x => new SelectableItem<DiskElement>(x)));
        IsUpdateBlockVisible = true;
        ScanSourceCollection = new ScanSourceCollection(null, null);
        ScanSourceCollection.AddScanSource(new FolderScanSource { Path = @"C:\Windows\notepad.exe" });
        ScanningStage = Resources.Main_Scanning;
        // The cast holds because the only source added just above is a FolderScanSource.
        ScanningMessage = ((FolderScanSource)ScanSourceCollection.ScanSources[0]).Path;
    }

    public MainViewModel([NotNull] ILogger logger,
        [NotNull] IStartupArgs startupArgs,
        [NotNull] IEventAggregator eventAggregator,
        [NotNull] IWindowManager windowManager,
        [NotNull] ITaskbarService taskbarService,
        [NotNull] IAppService appService,
        [NotNull] ILicense license,
        [NotNull] IFileTypeManager fileTypeManager,
        [NotNull] ISettingsService settings,
        [NotNull] ICollector collector,
        [NotNull] IFilterService filterService,
        [NotNull] IUpdateService updateService,
        [NotNull] IPersistentService persistentService)
    {
        DisplayName = @"Dorrimex";

        TaskbarService = taskbarService;
        AppService = appService;
        StartupArgs = startupArgs;
        _logger = logger;
        _eventAggregator = eventAggregator;
        _windowManager = windowManager;
        _license = license;
        _fileTypeManager = fileTypeManager;
        _settings = settings;
        _collector = collector;
        _filterService = filterService;
        _updateService = updateService;
        _persistentService = persistentService;

        // Gives StopScan a source to cancel even before the first Scan replaces it.
        _cts = new CancellationTokenSource();

        ScanSourceCollection = new ScanSourceCollection(_license, _eventAggregator);
        // Every add or remove on the collection comes back through OnScanSourcesChanged, which
        // resynchronises the disk checkboxes and the CanScan state.
        ScanSourceCollection.ScanSourcesChanged += OnScanSourcesChanged;

        // FindDisks must run before _collector.Disks is read below, or both lists would be built
        // from whatever the collector held before.
        _collector.FindDisks();

        var bindableDisks = _collector.Disks.Select(x => new SelectableItem<DiskElement>(x));
        Disks = new BindableCollection<SelectableItem<DiskElement>>(bindableDisks);
        // The weak event manager listens only to IsSelected, so other property changes on the
        // wrapper don't turn into scan-source edits.
        Disks.Apply(x => PropertyChangedEventManager.AddHandler(x, OnDiskSelectionChanged, nameof(SelectableItem<DiskElement>.IsSelected)));

        // A second, separate set of wrappers over the same disks, so a disk ticked in the advanced
        // list is not ticked in the default list. The advanced list maps to ScanSources, while the
        // default list maps to DiskScanSources.
        var bindableAdvancedDisks = _collector.Disks.Select(x => new SelectableItem<DiskElement>(x));
        AdvancedDisks = new BindableCollection<SelectableItem<DiskElement>>(bindableAdvancedDisks);
        AdvancedDisks.Apply(x => PropertyChangedEventManager.AddHandler(x, OnAdvancedDiskSelectionChanged, nameof(SelectableItem<DiskElement>.IsSelected)));

        // UseStartupArgs is still true here, so a FindDuplicates value passed at startup wins. A
        // null startup value falls back to the FindDuplicatesByDefault setting.
        FindDuplicates = UseStartupArgs ? startupArgs.FindDuplicates ?? _settings.FindDuplicatesByDefault : _settings.FindDuplicatesByDefault;

        // Startup paths go into StartupScanSources, which Scan prefers over every other list as
        // long as UseStartupArgs stays true.
        startupArgs.ScanPaths?.Apply(x => ScanSourceCollection.AddStartupScanSource(new FolderScanSource { Path = x }));

        // Reads back the folder paths that OnDeactivateAsync saved under the same key. When the
        // read fails, nothing is added.
        var scanSources = _persistentService.GetValue<string[]>("scanSources");
        if (scanSources.IsSuccess)
        {
            scanSources.Value.Apply(x => ScanSourceCollection.AddScanSource(new FolderScanSource { Path = x }));
        }

        // Subscribing last means license messages reach an instance whose collections are already
        // built.
        _eventAggregator.SubscribeOnPublishedThread(this);
    }

    #endregion

    #region Properties

    public ScanSourceCollection ScanSourceCollection { get; }

    public IStartupArgs StartupArgs { get; }

    /// <summary>
    /// Starts true and is cleared by ReturnToDefaultView. After that, startup sources, the startup
    /// default view and the startup duplicate flag are ignored by Scan, OnViewLoaded and
    /// ShowContentWindow.
    /// </summary>
    public bool UseStartupArgs { get; set; } = true;

    #endregion

    #region Public Properties

    /// <summary>
    /// Returns null when there is no product license or it has no day count. The view can use that
    /// null to leave the line out.
    /// </summary>
    public string LicenseDescFmt
    {
        get
        {
            if (_license.ProductLicense?.DaysLeft.HasValue == true)
            {
                // DaysLeft is negative once the license has expired, hence the absolute value. For
                // example, DaysLeft -3 on an expired license gives days 3 and the days-ago text.
                // DaysLeft -1 gives the "yesterday" text, and DaysLeft 0 on a live license gives
                // "expires today".
                int days = Math.Abs(_license.ProductLicense.DaysLeft.Value);

                if (_license.ProductLicense.IsExpired)
                {
                    return days == 1
                        ? Resources.Licensing_LicenseExpiredYesterday
                        : string.Format(Resources.Licensing_LicenseExpiredDaysAgo, days);
                }
                else
                {
                    return days == 0
                        ? Resources.Licensing_LicenseExpiresToday
                        : string.Format(Resources.Licensing_DaysRemaining, days);
                }
            }

            return null;
        }
    }

    public bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;

    /// <summary>
    /// Only the Advanced edition may tick several disks at once. HandleLicense re-raises this
    /// property when the license is reloaded.
    /// </summary>
    public SelectionMode DiskSelectionMode => HasAdvancedLicense ? SelectionMode.Extended : SelectionMode.Single;

    public bool IsUpdateBlockVisible
    {
        get { return _isUpdateBlockVisible; }
        set
        {
            if (value == _isUpdateBlockVisible) return;
            _isUpdateBlockVisible = value;
            NotifyOfPropertyChange(() => IsUpdateBlockVisible);
        }
    }

    /// <summary>
    /// Follows the count of ScanSources only; OnScanSourcesChanged raises the change for it.
    /// </summary>
    public string AddScanSourceButtonText => ScanSourceCollection.ScanSources.Count > 0 ? Resources.Main_AddOneMoreScanSource : Resources.Main_AddScanSource;

    /// <summary>
    /// Any mode other than Default or Advanced, such as Scanning, shows the Na text.
    /// </summary>
    public string SwitchMenuHeader => ViewMode switch
    {
        MainViewMode.Default => Resources.Main_SwitchToAdvanced,
        MainViewMode.Advanced => Resources.Main_SwitchToDefault,
        _ => Resources.Na
    };

    public MainViewMode ViewMode
    {
        get { return _viewMode; }
        private set
        {
            // There is no equality check, so assigning the current mode still raises every
            // notification and runs SetWindowMode again.
            _viewMode = value;
            NotifyOfPropertyChange(() => ViewMode);
            NotifyOfPropertyChange(() => IsIdle);
            NotifyOfPropertyChange(() => CanScan);
            NotifyOfPropertyChange(() => CanStopScan);
            NotifyOfPropertyChange(() => IsScanButtonVisible);
            NotifyOfPropertyChange(() => SwitchMenuHeader); 
            // The update banner is hidden for the scan, and OnUpdateStatusChanged leaves it alone
            // until the mode changes back.
            if (value == MainViewMode.Scanning)
            {
                IsUpdateBlockVisible = false;
            }
            SetWindowMode();
        }
    }

    /// <summary>
    /// Written by Scan just before ViewMode becomes Scanning, so it remembers which idle mode to
    /// return to afterwards.
    /// </summary>
    public bool UseAdvancedMode { get; set; }

    public ITaskbarService TaskbarService { get; set; }

    public IAppService AppService { get; set; }
    
    public BindableCollection<SelectableItem<DiskElement>> Disks { get; }
    
    public BindableCollection<SelectableItem<DiskElement>> AdvancedDisks { get; }

    public string ScanningStage
    {
        get { return _scanningStage; }
        set
        {
            if (value == _scanningStage) return;
            _scanningStage = value;
            NotifyOfPropertyChange(() => ScanningStage);
        }
    }

    public string ScanningMessage
    {
        get { return _scanningMessage; }
        set
        {
            if (value == _scanningMessage) return;
            _scanningMessage = value;
            NotifyOfPropertyChange(() => ScanningMessage);
        }
    }

    public bool ShowScanningBadge
    {
        get { return _showScanningBadge; }
        set
        {
            if (value == _showScanningBadge) return;
            _showScanningBadge = value;
            NotifyOfPropertyChange(() => ShowScanningBadge);
        }
    }

    public string ScanningDiskName
    {
        get { return _scanningDiskName; }
        set
        {
            if (value == _scanningDiskName) return;
            _scanningDiskName = value;
            NotifyOfPropertyChange(() => ScanningDiskName);
        }
    }

    public string ScanningDiskEngine
    {
        get { return _scanningDiskEngine; }
        set
        {
            if (value == _scanningDiskEngine) return;
            _scanningDiskEngine = value;
            NotifyOfPropertyChange(() => ScanningDiskEngine);
        }
    }

    public double ScanningPercent
    {
        get { return _scanningPercent; }
        set
        {
            // Changes under 0.01 are dropped to limit UI updates. For example, going from 42.004
            // to 42.008 differs by 0.004 and raises nothing.
            if (Math.Abs(value - _scanningPercent) < 0.01) return;
            _scanningPercent = value;
            NotifyOfPropertyChange(() => ScanningPercent);
        }
    }

    public bool IsScanningIntermediate
    {
        get { return _isScanningIntermediate; }
        set
        {
            if (value == _isScanningIntermediate) return;
            _isScanningIntermediate = value;
            NotifyOfPropertyChange(() => IsScanningIntermediate);
        }
    }

    public bool IsNoFilesFound
    {
        get { return _isNoFilesFound; }
        set
        {
            if (value.Equals(_isNoFilesFound)) return;
            _isNoFilesFound = value;
            NotifyOfPropertyChange(() => IsNoFilesFound);
            // A scan that found nothing stays in Scanning mode, so the scan and stop buttons
            // depend on this flag as well as on ViewMode.
            NotifyOfPropertyChange(() => IsScanButtonVisible);
            NotifyOfPropertyChange(() => CanStopScan);
        }
    }

#endregion

    #region UI binding properties

    public bool IsIdle => ViewMode != MainViewMode.Scanning;

    public bool IsScanButtonVisible => ViewMode != MainViewMode.Scanning && !IsNoFilesFound;

    /// <summary>
    /// Default mode needs at least one ticked disk, while Advanced mode needs any source at all. In
    /// both modes, a single source with validation errors disables scanning.
    /// </summary>
    public bool CanScan => ViewMode switch
    {
        MainViewMode.Default => ScanSourceCollection.DiskScanSources.Any() && ScanSourceCollection.ScanSources.All(x => !x.HasErrors),
        MainViewMode.Advanced => ScanSourceCollection.ScanSources.Any() && ScanSourceCollection.ScanSources.All(x => !x.HasErrors),
        _ => false
    };

    public bool CanStopScan => ViewMode == MainViewMode.Scanning && !IsNoFilesFound;

    public bool FindDuplicates
    {
        get { return _findDuplicates; }
        set
        {
            if (value.Equals(_findDuplicates)) return;
            _findDuplicates = value;
            NotifyOfPropertyChange(() => FindDuplicates);
        }
    }

    #endregion

    #region Methods

    public void RestartToInstallUpdate()
    {
        _updateService.RestartToInstallUpdate();
    }

    /// <summary>
    /// Ignored during a scan. Otherwise it toggles between the two idle modes.
    /// </summary>
    public void SwitchViewMode()
    {
        if (ViewMode == MainViewMode.Scanning)
        {
            return;
        }
        if (ViewMode == MainViewMode.Default)
        {
            ViewMode = MainViewMode.Advanced;
        }
        else if (ViewMode == MainViewMode.Advanced)
        {
            ViewMode = MainViewMode.Default;
        }
    }

    /// <summary>
    /// Used after a cancelled scan and to leave the no-files screen. It restores the mode that was
    /// active before the scan and resets the scanning text and percentage.
    /// </summary>
    public void ReturnToDefaultView()
    {
        ViewMode = UseAdvancedMode ? MainViewMode.Advanced : MainViewMode.Default;
        // From now on the view behaves as if no startup arguments had been given.
        UseStartupArgs = false;
        IsNoFilesFound = false;
        ScanningMessage = null;
        ScanningPercent = 0;
    }

    public void ShowAbout()
    {
        var wvm = IoC.Get<AboutViewModel>();
        _windowManager.ShowDialog(wvm);
    }
    
    public void ShowLicense()
    {
        var wvm = IoC.Get<AboutViewModel>();
        // Opens the same About dialog, but asks it to start on the license screen.
        wvm.CustomScreensInit = new[] { "LicenseViewModel" };
        IoC.Get<IWindowManager>().ShowDialog(wvm);
    }

    public void ShowSettings()
    {
        var wvm = IoC.Get<SettingsViewModel>();
        _windowManager.ShowDialog(wvm);
    }

    public void ShowFeedback()
    {
        var wvm = IoC.Get<FeedbackViewModel>();
        _windowManager.ShowDialog(wvm);
    }

    public void ShowProblemFeedback()
    {
        var wvm = IoC.Get<FeedbackViewModel>();
        wvm.ReportType = FeedbackReportType.Problem;
        _windowManager.ShowDialog(wvm);
    }

    public void ShowReleaseNotes()
    {
        // Built directly instead of through IoC, because it needs the update service's current
        // metadata.
        var wvm = new ReleaseNotesViewModel(_logger, _updateService.UpdateMetadata);
        IoC.Get<IWindowManager>().ShowDialog(wvm);
    }


    public void ScanDisk()
    {
        Scan();
    }

    /// <summary>
    /// Switches to Scanning at once, then collects files on a thread-pool thread. It optionally
    /// picks duplicates, and then either opens the content window or shows the no-files message.
    /// The finally block resets the progress display in both the success and the cancel case.
    /// </summary>
    public async void Scan()
    {
        // Must run before ViewMode is set to Scanning. Afterwards the comparison would always be
        // false, and the scan would fall back to disk sources.
        UseAdvancedMode = ViewMode == MainViewMode.Advanced;

        ViewMode = MainViewMode.Scanning;
        TaskbarService.ProgressState = TaskbarItemProgressState.Indeterminate;
        ScanningStage = Resources.Main_Scanning;
        ScanningMessage = Resources.Main_Preparing;

        // Delay in milliseconds, applied both before collecting and after finishing, so the
        // scanning screen is on view for at least about that long.
        const int uiRefreshDelay = 500;

        // Async operation
        ScanProgress progress = new ScanProgress(
            diskStartedHandler: dl =>
            {
                // dl is the value the progress reporter passes for the disk, shown after the
                // "DISK" prefix.
                ScanningDiskName = $"DISK {dl}";
            },
            diskCompletedHandler: dl =>
            {
                ShowScanningBadge = false;
                ScanningDiskName = string.Empty;
                ScanningDiskEngine = string.Empty;
            },
            stageHandler: stage =>
            {
                ScanningMessage = stage.StageName;
                ScanningPercent = 0;
                IsScanningIntermediate = stage.IsIntermediate;
                // Only the NtfsDriver executor gets the "FAST" label. The badge is shown for both
                // NtfsDriver and DotNetDriver and hidden for any other executor.
                ScanningDiskEngine = stage.ExecutorName == "NtfsDriver" ? "FAST" : string.Empty;
                ShowScanningBadge = stage.ExecutorName == "DotNetDriver" || stage.ExecutorName == "NtfsDriver";
            },
            percentHandler: i =>
            {
                ScanningPercent = i;
            },
            messageHandler: message =>
            {
                ScanningMessage = message;
            });

        // A fresh source for each scan, so a cancel left over from an earlier scan does not stop
        // this one.
        _cts = new CancellationTokenSource();
        try
        {
            // Run on a separate thread to not freeze the UI.
            await Task.Run(async () =>
            {
                await Task.Delay(uiRefreshDelay);

                var wantedScanSources = new List<FolderScanSource>();
                // Source priority: startup sources while startup arguments are still in use, then
                // every source in Advanced mode, otherwise only the ticked disks. Only folder
                // sources count, and their paths are what gets scanned.
                if (UseStartupArgs && ScanSourceCollection.StartupScanSources.Any())
                {
                    wantedScanSources.AddRange(ScanSourceCollection.StartupScanSources.OfType<FolderScanSource>());
                }
                else if (UseAdvancedMode)
                {
                    wantedScanSources.AddRange(ScanSourceCollection.ScanSources.OfType<FolderScanSource>());
                }
                else
                {
                    wantedScanSources.AddRange(ScanSourceCollection.DiskScanSources.OfType<FolderScanSource>());
                }

                // Exclusion rules are read from the file type manager and settings when each scan
                // starts, so settings changed between scans take effect.
                var parameters = new CollectingParameters
                {
                    ThinningFactor = 15,
                    ExcludedDirPatterns = _fileTypeManager.GetAllExcludedFolders(),
                    ExcludedFilePatterns = _fileTypeManager.GetAllExcludedFiles(),
                    ExcludedFileAttributes = GenExcludedFileAttributes(_settings),
                    ExcludedFileSizes = GenExcludedFileSizes(_settings),
                };

                _collector.ScanData(wantedScanSources.Select(s => s.Path).ToArray(), parameters, _cts.Token, progress);

                // The duplicate pass runs only when it was asked for and no cancel has been
                // requested after collecting.
                if (FindDuplicates && !_cts.Token.IsCancellationRequested)
                {
                    // These assignments and the progress callback below run on the thread-pool
                    // thread started by Task.Run.
                    ScanningMessage = Resources.Main_SearchingDuplicates;
                    ScanningPercent = 0;
                    IsScanningIntermediate = false;
                    TaskbarService.ProgressState = TaskbarItemProgressState.Indeterminate;
                    TaskbarService.ProgressValue = 0;

                    DuplicatorSettings duplicatorSettings = new DuplicatorSettings(
                         _settings.DplMatchByName,
                         _settings.DplMatchByModifiedDate,
                         _settings.DplMatchByContent,
                         _settings.DplIgnoreFileSizeUnder,
                         _settings.DplIgnoreFileSizeOver,
                         _settings.DplFileSizeUnder,
                         _settings.DplFileSizeOver);

                    _collector!.PickDuplicates(duplicatorSettings, _cts.Token, new PercentageProgress(value =>
                    {
                        ScanningPercent = (double)value;
                        // ScanningPercent runs from 0 to 100, while the taskbar expects a value
                        // from 0 to 1. For example, 40 becomes 0.4.
                        TaskbarService.ProgressValue = ScanningPercent / 100;
                    }));
                }
                // Keeps the finished state visible briefly before the content window replaces this
                // one.
                await Task.Delay(uiRefreshDelay);
            }, _cts.Token);
            // Runs only when the worker returned without throwing.
            ShowContentWindow(_collector);
        }
        catch (OperationCanceledException)
        {
            // Only cancellation is handled here. It puts the window back into the idle mode it had
            // before the scan.
            ReturnToDefaultView();
        }
        finally
        {
            TaskbarService.ProgressState = TaskbarItemProgressState.None;
            ScanningPercent = 0;
            IsScanningIntermediate = false;
            ShowScanningBadge = false;
            ScanningDiskName = string.Empty;
            ScanningDiskEngine = string.Empty;
        }
    }

    public void StopScan()
    {
        // Cancels the token handed to ScanData, PickDuplicates and Task.Run in the current Scan.
        _cts?.Cancel();
    }

    /// <summary>
    /// With null, the chosen folder is added as a new source. With an existing source, the dialog
    /// starts in that source's folder and the source's path is changed in place.
    /// </summary>
    public void SelectFolderScanSource(FolderScanSource? folderScanSource)
    {
        FolderSelectDialog folderDialog = new()
        {
            Title = Resources.Main_SelectFolderToScan
        };
        if (folderScanSource != null)
        {
            folderDialog.InitialDirectory = folderScanSource.Path;
        }

        // The dialog is owned by the main window through its native handle. Without a main window
        // this throws before any dialog appears.
        var handle = new WindowInteropHelper(Application.Current.MainWindow ?? throw new ArgumentNullException()).Handle;

        // Cancelling the dialog changes nothing.
        if (!folderDialog.ShowDialog(handle))
            return;

        if (folderScanSource == null)
        {
            ScanSourceCollection.AddScanSource(new FolderScanSource { Path = folderDialog.FileName });
        }
        else
        {
            folderScanSource.Path = folderDialog.FileName;
        }
    }

    public void RemoveScanSource(ScanSource scanSource)
    {
        ScanSourceCollection.RemoveScanSource(scanSource);
    }

    #endregion

    #region Overrides

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        await base.OnInitializeAsync(cancellationToken);

        if (GetView() is not Window wnd)
            return;

        // Make sure this window takes focus when shown
        Application.Current.MainWindow = wnd;
        // Topmost is turned on while initialising and turned off again in OnViewLoaded, so the
        // window first comes to the front and then behaves normally.
        wnd.SetCurrentValue(Window.TopmostProperty, true);
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        await base.OnActivateAsync(cancellationToken);
        // Paired with the removals in OnDeactivateAsync.
        _settings.SettingsChanged += OnSettingsChanged;
        _updateService.UpdateStatusChanged += OnUpdateStatusChanged;
        // Called once by hand so the update banner matches the current status without waiting for
        // the first event.
        OnUpdateStatusChanged(null, null);

        HandleLicense();
    }

    protected override void OnViewLoaded(object view)
    {
        base.OnViewLoaded(view);

        if (view is Window wnd)
            wnd.SetCurrentValue(Window.TopmostProperty, false);

        // The mode and startup logic below only applies to the main view.
        if (view is not MainView)
            return;

        // ViewMode is set before each Scan call, because Scan reads it to decide UseAdvancedMode.
        if (UseStartupArgs)
        {
            var defaultMode = _settings.UseAdvancedModeByDefault ? MainViewMode.Advanced : MainViewMode.Default;

            // Startup folders start a scan at once in the default mode from settings.
            if (ScanSourceCollection.StartupScanSources.Any())
            {
                ViewMode = defaultMode;
                Scan();
            }
            else if (_settings.RunScanAtStartup && ScanSourceCollection.ScanSources.Any())
            {
                // Saved sources live in ScanSources, which only Advanced mode scans, so an
                // automatic startup scan of them forces Advanced mode.
                ViewMode = MainViewMode.Advanced;
                Scan();
            }
            else
            {
                ViewMode = defaultMode;
            }
        }
        else
        {
            // Later loads, after startup arguments were dropped, restore the mode used before the
            // last scan.
            ViewMode = UseAdvancedMode ? MainViewMode.Advanced : MainViewMode.Default;
        }
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        await base.OnDeactivateAsync(close, cancellationToken);
        _settings.SettingsChanged -= OnSettingsChanged;
        _updateService.UpdateStatusChanged -= OnUpdateStatusChanged;

        // Saves the folder paths of ScanSources, which also holds disk roots ticked in the
        // advanced list. The key is deleted when there are no sources or when saving is turned
        // off, so the next start loads nothing stale.
        if (_settings.SaveScanSources)
        {
            if (ScanSourceCollection.ScanSources.Any())
            {
                _persistentService.SetValue("scanSources", ScanSourceCollection.ScanSources.OfType<FolderScanSource>().Select(x => x.Path).ToArray());
            }
            else
            {
                _persistentService.DeleteValue("scanSources");
            }
        }
        else
        {
            _persistentService.DeleteValue("scanSources");
        }
    }

    #endregion

    #region IHandle interface

    /// <summary>
    /// Runs on the publishing thread, as set up by SubscribeOnPublishedThread in the constructor.
    /// </summary>
    public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken)
    {
        HandleLicense();
    }

    #endregion

    #region Event handlers

    private void HandleLicense()
    {
        // Only the disk selection mode is re-evaluated after a license change.
        NotifyOfPropertyChange(nameof(DiskSelectionMode));
    }

    private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
    {
        // Only a change to FindDuplicatesByDefault is applied. It overwrites any value set by the
        // user or by startup arguments.
        if (e.PropertyNames.Contains(nameof(_settings.FindDuplicatesByDefault)))
            FindDuplicates = _settings.FindDuplicatesByDefault;
    }

    private void OnUpdateStatusChanged(object? sender, EventArgs args)
    {
        // While scanning, status changes are ignored so the banner stays hidden.
        if (ViewMode != MainViewMode.Scanning)
        {
            IsUpdateBlockVisible = _updateService.UpdateStatus == UpdateStatus.ReadyToInstall;
        }
    }

    private void OnScanSourcesChanged(object? sender, EventArgs e)
    {
        // Ticks each disk whose root path matches a folder source, ignoring case, and unticks all
        // the others. A disk's IsSelected is set only when it differs, so disks that already match
        // raise no selection event back into the scan sources.
        void ManageDiskSelection(IEnumerable<SelectableItem<DiskElement>> disks, IEnumerable<ScanSource> scanSources)
        {
            var discSources = scanSources.OfType<FolderScanSource>().ToList();
            foreach (SelectableItem<DiskElement> disk in disks)
            {
                if (discSources.Any(x => string.Equals(x.Path, disk.Value.RootPath, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!disk.IsSelected)
                    {
                        disk.IsSelected = true;
                    }
                }
                else
                {
                    if (disk.IsSelected)
                    {
                        disk.IsSelected = false;
                    }
                }
            }
        }

        // The default list mirrors DiskScanSources and the advanced list mirrors all ScanSources,
        // which keeps the two checkbox sets independent.
        ManageDiskSelection(Disks, ScanSourceCollection.DiskScanSources);
        ManageDiskSelection(AdvancedDisks, ScanSourceCollection.ScanSources);
        NotifyOfPropertyChange(nameof(CanScan));
        NotifyOfPropertyChange(nameof(AddScanSourceButtonText));
    }

    private void OnDiskSelectionChanged(object sender, PropertyChangedEventArgs e)
    {
        var disk = (SelectableItem<DiskElement>)sender;

        if (disk.IsSelected)
        {
            // A ticked disk in the default list becomes a disk source rooted at its root path.
            ScanSourceCollection.AddDiskScanSource(new FolderScanSource { Path = disk.Value.RootPath });
        }
        else
        {
            // An unticked disk removes every disk source with the same root, ignoring case. The
            // matches are copied to a list first, because removing while enumerating the
            // collection's own list would alter it mid-loop.
            ScanSourceCollection.DiskScanSources.OfType<FolderScanSource>().Where(x => string.Equals(x.Path, disk.Value.RootPath, StringComparison.OrdinalIgnoreCase)).ToList().Apply(ScanSourceCollection.RemoveDiskScanSource);
        }
    }

    private void OnAdvancedDiskSelectionChanged(object sender, PropertyChangedEventArgs e)
    {
        var disk = (SelectableItem<DiskElement>)sender;

        if (disk.IsSelected)
        {
            // Same mapping as the default list, but it writes to the general ScanSources list that
            // Advanced mode scans.
            ScanSourceCollection.AddScanSource(new FolderScanSource { Path = disk.Value.RootPath });
        }
        else
        {
            ScanSourceCollection.ScanSources.OfType<FolderScanSource>().Where(x => string.Equals(x.Path, disk.Value.RootPath, StringComparison.OrdinalIgnoreCase)).ToList().Apply(ScanSourceCollection.RemoveScanSource);
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Resizes and re-centres the window for the current mode. It is called by every ViewMode
    /// assignment, so ViewMode can only be assigned once a Window view is attached, unless in
    /// design mode.
    /// </summary>
    private void SetWindowMode()
    {
        if (View.InDesignMode)
            return;

        if (GetView() is not Window wnd)
        {
            throw new ArgumentNullException("wnd");
        }

        switch (ViewMode)
        {
            case MainViewMode.Default:
            {
                void SetDefaultMode()
                {
                    wnd.SetCurrentValue(Window.SizeToContentProperty, SizeToContent.Height);
                    wnd.SetCurrentValue(FrameworkElement.WidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MinWidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxWidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MinHeightProperty, 0.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxHeightProperty, 600.0);
                    wnd.UpdateLayout();
                    wnd.CenterWindowOnScreen();
                }

                // When the window is active it is hidden, resized and shown again. When it is not
                // active, the sizes are just applied.
                if (wnd.IsActive)
                {
                    wnd.Hide();
                    SetDefaultMode();
                    wnd.Show();
                }
                else
                {
                    SetDefaultMode();
                }
                break;
            }
            case MainViewMode.Advanced:
            {
                void SetAdvancedMode()
                {
                    wnd.SetCurrentValue(Window.SizeToContentProperty, SizeToContent.Manual);
                    // Advanced mode uses a fixed 850 by 600 window with manual sizing. The other
                    // modes are 530 wide and size their height to content, up to 600.
                    wnd.SetCurrentValue(FrameworkElement.WidthProperty, 850.0);
                    wnd.SetCurrentValue(FrameworkElement.MinWidthProperty, 850.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxWidthProperty, 850.0);
                    wnd.SetCurrentValue(FrameworkElement.HeightProperty, 600.0);
                    wnd.SetCurrentValue(FrameworkElement.MinHeightProperty, 600.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxHeightProperty, 600.0);
                    wnd.UpdateLayout();
                    wnd.CenterWindowOnScreen();
                }

                if (wnd.IsActive)
                {
                    wnd.Hide();
                    SetAdvancedMode();
                    wnd.Show();
                }
                else
                {
                    SetAdvancedMode();
                }
                break;
            }
            case MainViewMode.Scanning:
            {
                void SetScanningMode()
                {
                    wnd.SetCurrentValue(Window.SizeToContentProperty, SizeToContent.Height);
                    wnd.SetCurrentValue(FrameworkElement.WidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MinWidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxWidthProperty, 530.0);
                    wnd.SetCurrentValue(FrameworkElement.MinHeightProperty, 0.0);
                    wnd.SetCurrentValue(FrameworkElement.MaxHeightProperty, 600.0);
                    wnd.UpdateLayout();
                    wnd.CenterWindowOnScreen();
                }

                // The scanning layout is applied directly, without hiding the window.
                SetScanningMode();
                break;
            }
        }
    }

    private void ShowContentWindow(ICollector collector)
    {
        // With nothing collected, the window stays in Scanning mode and shows the no-files text.
        // IsNoFilesFound hides the scan and stop buttons until ReturnToDefaultView clears it.
        if (!collector.HasElements)
        {
            IsNoFilesFound = true;
            ScanningStage = Resources.Main_NoFilesFound;
            ScanningMessage = Resources.Main_NoFilesFound_Desc;
            return;
        }

        // Caliburn.Micro applies each member of this settings object to the matching window
        // property. When the setting is off the object is empty, so the window opens with its own
        // defaults.
        dynamic windowSettings = new ExpandoObject();
        if (_settings.OpenContentMaximized)
        {
            windowSettings.WindowState = WindowState.Maximized;
        }

        // The content window starts on the startup DefaultView only while startup arguments are in
        // use, and otherwise on Top. It also gets the mode that was used for the scan.
        _windowManager.ShowWindow(new ContentViewModel(_logger,
                StartupArgs,
                collector,
                _windowManager,
                _eventAggregator,
                TaskbarService,
                UseStartupArgs ? StartupArgs.DefaultView ?? DefaultView.Top : DefaultView.Top,
                UseAdvancedMode,
                _license,
                _settings,
                _filterService,
                IoC.Get<INotificationService>(),
                IoC.Get<IUpdateService>()),
            null,
            windowSettings);
        // This screen closes once the content window has been shown.
        TryCloseAsync();
    }

    /// <summary>
    /// One condition per attribute, so a file with any of the ignored attributes is left out.
    /// </summary>
    private static ConditionGroup<Enum>? GenExcludedFileAttributes(ISettingsService settings)
    {
        var conditions = new List<Condition<Enum>>();
        if (settings.ColIgnoreHiddenFiles)
        {
            conditions.Add(new FlagsCondition(FileAttributes.Hidden));
        }

        if (settings.ColIgnoreProtectedFiles)
        {
            conditions.Add(new FlagsCondition(FileAttributes.System));
        }

        if (settings.ColIgnoreReadOnlyFiles)
        {
            conditions.Add(new FlagsCondition(FileAttributes.ReadOnly));
        }

        // Null rather than an empty group when no attribute setting is on.
        return conditions.Any() ? new ConditionGroup<Enum>(conditions.ToArray(), CheckEnum.AtLeastOne) : null;
    }

    /// <summary>
    /// Builds at most one rule, which matches files whose size equals 0. It returns null when
    /// zero-byte files are not ignored.
    /// </summary>
    private static ConditionGroup<long>? GenExcludedFileSizes(ISettingsService settings)
    {
        if (!settings.ColIgnoreZeroByteFiles)
        {
            return null;
        }
        return new ConditionGroup<long>(new[]
        {
            new IntegerCondition(NumberOperationEnum.Equals, 0)
        }, CheckEnum.AtLeastOne);
    }

    #endregion
}
