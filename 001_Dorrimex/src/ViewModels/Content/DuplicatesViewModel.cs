/*
 * Drives the duplicates tab. It runs the collector's duplicate search on a worker task and shows
 * the resulting groups through a sorted collection view. From there the user can check copies for
 * deletion, re-match suspect groups by file content, and remove or delete groups. The search page
 * edits a clone of the settings, while a second, committed copy is what a search actually uses;
 * comparing the two decides which page is shown. Checked totals, obsolete-group and running-check
 * counters are recomputed by shared helpers after each bulk or single change, and RefreshView
 * rebuilds page text and selection whenever the collector's state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shell;
using Dorrimex.Core;
using Dorrimex.Core.Filters;
using Dorrimex.Core.Messages;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.ViewModels.Content.Utilities;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;
using Calnovik.Shared;
using Dorrimex.Properties;
using Dorrimex.Services.Implementations;
using Dorrimex.Services.Interfaces;
using Microsoft.Win32;

namespace Dorrimex.ViewModels.Content
{
    /// <summary>
    /// Receives collector state changes and license reloads through the event aggregator, but only
    /// while the tab is active; TabIsBusy is true during a search or while any content check runs.
    /// </summary>
    internal sealed class DuplicatesViewModel : TabViewModel, IHandle<DuplicatorStateChangedMessage>, IHandle<LicenseReloadedMessage>
    {
        /// <summary>
        /// Looked up once from application resources; stays null if the key is missing or the
        /// resource is not a Geometry.
        /// </summary>
        public override Geometry Icon { get; } = Application.Current.TryFindResource("Geometry.Duplicates") as Geometry;

        #region Fields

        private readonly INotificationService          _notificationService;
        private readonly ILogger                       _logger;
        private readonly IEventAggregator              _eventAggregator;
        private readonly IWindowManager                _windowManager;
        private readonly ISettingsService              _settings;
        private          DuplicatesViewMode            _viewMode;
        /// <summary>
        /// True from the start of a search until its finally block; RefreshView returns without
        /// doing anything while it is set.
        /// </summary>
        private          bool                          _isCalculating;
        /// <summary>
        /// Starts true so the search button is enabled; it is false only while a cancellation
        /// request is pending.
        /// </summary>
        private          bool                          _canFindDuplicatesOrCancelAsync = true;
        private          long                          _valuePercent;
        private          string                        _searchResult;
        private          string                        _searchResultBtnText;
        private          string                        _findDuplicatesBtnText;
        private          SortBy                        _sortBy;
        private          ListSortDirection             _sortDirection;
        private          double                        _dateModifiedColumnWidth;
        private          bool                          _hasCopiesForDelete;
        /// <summary>
        /// Set while bulk selection code changes IsChecked on many elements, so
        /// RefreshByElementClick ignores the per-element notifications and the bulk code sets each
        /// group's checked count itself.
        /// </summary>
        private          bool                          _isGroupSelection;
        /// <summary>
        /// Backing values for the checked totals, written only by RefreshTotalStats, which raises
        /// their change notifications itself.
        /// </summary>
        private          int                           _totalCheckedCount;
        private          long                          _totalCheckedSize;
        private          int                           _obsoleteGroupsCount;
        /// <summary>
        /// Number of groups currently being matched by content, summed across overlapping runs;
        /// IsChecking and CanShowSummary derive from it.
        /// </summary>
        private          int                           _concurrentCheckCount;
        /// <summary>
        /// Token source for content matching, separate from Cts, which belongs to the search;
        /// NewCts replaces it for each run.
        /// </summary>
        private          CancellationTokenSource       _cts;
        private readonly ILicense                      _license;
        private          bool                          _isDuplicateGroupBlockVisible;
        /// <summary>
        /// Committed settings that the last search ran with; DuplicatorSettings is an editable
        /// clone compared against it.
        /// </summary>
        private          DuplicatorSettings            _duplicatorSettingsInternal;
        /// <summary>
        /// Set by OnGroupsListBoxLoaded; the multi-group commands read its SelectedItems, so they
        /// need the list box to have loaded first.
        /// </summary>
        private          ListBox                       _groupsListBox;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds a fixed set of sample groups with placeholder files and icons, without any
        /// services. One sample group has failed with a status message and one is obsolete, and the
        /// groups page is shown.
        /// </summary>
        public DuplicatesViewModel() : base()
        {
            DisplayName       = Resources.Duplicates;
            SearchResult      = Resources.Duplicates_Result_NotRun;
            FindDuplicatesBtnText = Resources.Duplicates_Search;
            var duplicates = new BindableCollection<DuplicatesGroupBase> {
                new FileDuplicatesGroup(string.Empty, new[] {FileElement.Dummy(@"C:\Windows\calc.exe", 7433834L, IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Application)), }, DuplicateAccuracy.Precise),
                new FileDuplicatesGroup(string.Empty, new[] {FileElement.Dummy(@"C:\Windows\design-mode-application-name.exe", 7433834L, IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Application)), }, DuplicateAccuracy.Possible) {
                    Status        = OperationStatus.Fail,
                    StatusMessage = "This duplicate group has got obsolete during matching by content. It displays just to learn what happened and the duplicate group won't take into account in duplicates handling, You can simple remove this element and all  the same items here."
                },
                new FileDuplicatesGroup(string.Empty, new[] {FileElement.Dummy(@"C:\Windows\calc.exe", 7433834L, IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Application)), }, DuplicateAccuracy.Precise),
                new FileDuplicatesGroup(string.Empty, new[] {FileElement.Dummy(@"C:\Windows\notepad.exe", 1433834L, IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Application)), }, DuplicateAccuracy.Precise) { IsObsolete = true },
            };
            CollectionView = new ListCollectionViewEx(duplicates);
            ViewMode       = DuplicatesViewMode.Groups;
        }

        /// <summary>
        /// Wires the collector's live Duplicates collection into the view and starts from the
        /// settings stored in the settings service.
        /// </summary>
        public DuplicatesViewModel(ILogger logger, IEventAggregator eventAggregator, IWindowManager windowManager, ICollector collector,
                                   ILicense license, ISettingsService settings, INotificationService notificationService, FilterCollection filters,
                                   ITaskbarService taskbarService)
            : base(eventAggregator, windowManager, collector, license, settings, notificationService, filters)
        {
            TaskbarService              = taskbarService;
            _logger                     = logger;
            _eventAggregator            = eventAggregator;
            _windowManager              = windowManager;
            _settings                   = settings;
            _notificationService        = notificationService;
            _license                    = license;
            // The committed settings come from the stored values; CreateDuplicatorSettingsCopy
            // then gives the search page its own clone, so both start out equal.
            _duplicatorSettingsInternal = new DuplicatorSettings(settings.DplMatchByName, settings.DplMatchByModifiedDate, settings.DplMatchByContent,
                                                                settings.DplIgnoreFileSizeUnder, settings.DplIgnoreFileSizeOver,
                                                                settings.DplFileSizeUnder,       settings.DplFileSizeOver);
            CreateDuplicatorSettingsCopy();
            ListBoxSelectionCrawlerEnabled      = false;
            CollectionView                      = new ListCollectionViewEx(collector.Duplicates) {
                                                      BeforeRefreshAction = CollectionViewExecuteBeforeRefreshDg
                                                  };
            // The SortBy and SortDirection setters only raise notifications, so ApplySorting has
            // to run after them for the default size-descending order to take effect.
            SortBy        = SortBy.Size;
            SortDirection = ListSortDirection.Descending;
            ApplySorting();
        }

        #endregion

        #region Properties

        /// <summary>
        /// True while the search page's edited settings still match the ones the last search used;
        /// RefreshView shows the groups page only in that case.
        /// </summary>
        public bool HasEqualDuplicatorSettings => Equals(DuplicatorSettings, _duplicatorSettingsInternal);

        public bool IsDuplicateGroupBlockVisible
        {
            get => _isDuplicateGroupBlockVisible;
            private set
            {
                if (value == _isDuplicateGroupBlockVisible) return;
                _isDuplicateGroupBlockVisible = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Token source of the current or last search; the cancel branch of
        /// FindDuplicatesOrCancelAsync and OnDeactivateAsync cancel it.
        /// </summary>
        public CancellationTokenSource Cts { get; private set; }

        /// <summary>
        /// Editable clone bound to the search page; CreateDuplicatorSettingsCopy swaps in a new
        /// clone rather than changing this one.
        /// </summary>
        public DuplicatorSettings DuplicatorSettings { get; private set; }

        public bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;

        /// <summary>
        /// Busy during a search or while at least one group is being matched by content.
        /// </summary>
        public override bool TabIsBusy => IsCalculating || IsChecking;

        /// <summary>
        /// Null until a search has moved the collector's state away from None, so no count shows
        /// before the first run. After that it counts the source collection, not the filtered view.
        /// </summary>
        public override int? ItemsCount => Collector.DuplicatorState != DuplicatorState.None ? (CollectionView?.SourceCollection as IList)?.Count : null;

        public DuplicatesViewMode ViewMode
        {
            get => _viewMode;
            private set
            {
                if (value == _viewMode) return;
                _viewMode = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanActivateResultsPage => Collector.DuplicatorState == DuplicatorState.HasDuplicates;

        public string FindDuplicatesBtnText
        {
            get => _findDuplicatesBtnText;
            private set
            {
                if (value == _findDuplicatesBtnText) return;
                _findDuplicatesBtnText = value;
                NotifyOfPropertyChange();
            }
        }

        public string SearchResult
        {
            get => _searchResult;
            private set
            {
                if (value == _searchResult) return;
                _searchResult = value;
                NotifyOfPropertyChange();
            }
        }

        public string SearchResultBtnText
        {
            get => _searchResultBtnText;
            private set
            {
                if (value == _searchResultBtnText) return;
                _searchResultBtnText = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// TabIsBusy is derived from this value, so its notification is raised here as well.
        /// </summary>
        public bool IsCalculating
        {
            get => _isCalculating;
            private set
            {
                if (value.Equals(_isCalculating)) return;
                _isCalculating = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => TabIsBusy);
            }
        }

        /// <summary>
        /// Whole percent of the running search; it is reset to 0 when the search ends.
        /// </summary>
        public long ValuePercent
        {
            get => _valuePercent;
            private set
            {
                if (value == _valuePercent) return;
                _valuePercent = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanFindDuplicatesOrCancelAsync
        {
            get => _canFindDuplicatesOrCancelAsync;
            private set
            {
                if (value == _canFindDuplicatesOrCancelAsync) return;
                _canFindDuplicatesOrCancelAsync = value;
                NotifyOfPropertyChange();
            }
        }

        public ITaskbarService TaskbarService { get; }

        public double DateModifiedColumnWidth
        {
            get => _dateModifiedColumnWidth;
            private set
            {
                if (value.Equals(_dateModifiedColumnWidth)) return;
                _dateModifiedColumnWidth = value;
                NotifyOfPropertyChange();
            }
        }

        public ListSortDirection SortDirection
        {
            get => _sortDirection;
            set
            {
                if (value == _sortDirection) return;
                _sortDirection = value;
                NotifyOfPropertyChange();
            }
        }

        public SortBy[] SortByValues => (SortBy[])Enum.GetValues(typeof(SortBy));

        public SortBy SortBy
        {
            get => _sortBy;
            set
            {
                if (value == _sortBy) return;
                _sortBy = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// CanShowSummary also depends on this value, so its notification is raised here.
        /// </summary>
        public bool HasCopiesForDelete
        {
            get => _hasCopiesForDelete;
            private set
            {
                if (value == _hasCopiesForDelete) return;
                _hasCopiesForDelete = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanShowSummary);
            }
        }

        public int TotalCheckedCount => _totalCheckedCount;

        public string TotalCheckedSize => _totalCheckedSize.ToFileSize(2);

        public int ObsoleteGroupsCount
        {
            get => _obsoleteGroupsCount;
            private set
            {
                if (value == _obsoleteGroupsCount) return;
                _obsoleteGroupsCount = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// IsChecking, TabIsBusy and CanShowSummary all derive from this count, so each is notified
        /// on change.
        /// </summary>
        public int ConcurrentCheckCount
        {
            get => _concurrentCheckCount;
            private set
            {
                if (value == _concurrentCheckCount) return;
                _concurrentCheckCount = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsChecking);
                NotifyOfPropertyChange(() => TabIsBusy);
                NotifyOfPropertyChange(() => CanShowSummary);
            }
        }

        public bool IsChecking => ConcurrentCheckCount > 0;

        /// <summary>
        /// The summary needs at least one checked copy and no content check in progress, since
        /// checks change group membership and checked states.
        /// </summary>
        public bool CanShowSummary => HasCopiesForDelete && ConcurrentCheckCount <= 0;

        #endregion

        #region Events

        /// <summary>
        /// The view passes its groups list box here when it loads; the view model keeps it to read
        /// the multi-selection.
        /// </summary>
        public void OnGroupsListBoxLoaded(ListBox listBox) => _groupsListBox = listBox;

        public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken) => NotifyOfPropertyChange(nameof(HasAdvancedLicense));

        #endregion

        #region Event's Handlers

        /// <summary>
        /// One command both starts and cancels. A call made during a search only requests
        /// cancellation and disables the button; the running call's finally block re-enables it.
        /// </summary>
        public async Task FindDuplicatesOrCancelAsync()
        {
            if (IsCalculating)
            {
                CanFindDuplicatesOrCancelAsync = false;
                FindDuplicatesBtnText          = Resources.Duplicates_Cancelling;
                Cts?.Cancel();
                return;
            }

            try
            {
                IsCalculating                  = true;
                // A new source is made for each search; the cancel branch and OnDeactivateAsync
                // reach it through Cts.
                Cts                            = new CancellationTokenSource();
                FindDuplicatesBtnText          = Resources.Duplicates_CancelOperation;
                SearchResult                   = Resources.Duplicates_Result_Searching;
                SearchResultBtnText            = string.Empty;
                TaskbarService.ProgressState   = TaskbarItemProgressState.Indeterminate;
                TaskbarService.ProgressValue   = 0d;
                ObsoleteGroupsCount            = 0;

                // Edits made on the search page become the committed settings, and a fresh clone
                // replaces the edited one, so HasEqualDuplicatorSettings is true again when
                // results arrive.
                if (!HasEqualDuplicatorSettings)
                {
                    _duplicatorSettingsInternal = DuplicatorSettings.Clone();
                    CreateDuplicatorSettingsCopy();
                }

                // The search runs on a pool thread. The callback turns each reported value into a
                // whole percent for the page and a fraction for the taskbar: 42.6 gives
                // ValuePercent 43 and ProgressValue 0.426.
                await Task.Run(() => Collector.PickDuplicates(_duplicatorSettingsInternal, Cts.Token, new PercentageProgress(value =>
                {
                    ValuePercent = Convert.ToInt64(value);

                    TaskbarService.ProgressValue = (double)value / 100;
                }, 100)));
            }
            catch (OperationCanceledException) { }
            catch (Exception exception)
            {
                _logger.Error(exception, "An error occurred while finding duplicates.");
                _notificationService.Notify(exception);
            }
            finally
            {
                // IsCalculating must be cleared before RefreshView, which returns early while a
                // search is marked as running.
                IsCalculating                = false;
                CanFindDuplicatesOrCancelAsync = true;
                RefreshView();
                ValuePercent                   = 0L;
                TaskbarService.ProgressState = TaskbarItemProgressState.None;
            }
        }

        /// <summary>
        /// Opening the search page throws away unsaved edits by re-cloning the committed settings.
        /// </summary>
        public void ActivateSearchPage()
        {
            ViewMode = DuplicatesViewMode.Search;
            if (!HasEqualDuplicatorSettings)
                CreateDuplicatorSettingsCopy();
        }

        public void ActivateResultsPage() => ViewMode = DuplicatesViewMode.Groups;
            
        /// <summary>
        /// Page text, counts and selection are rebuilt from the collector's new state.
        /// </summary>
        public async Task HandleAsync(DuplicatorStateChangedMessage message, CancellationToken cancellationToken) => RefreshView();

        /// <summary>
        /// Groups that are being matched by content are left in place. Removing an obsolete group
        /// lowers ObsoleteGroupsCount so it keeps matching the groups still listed.
        /// </summary>
        public void RemoveDuplicateGroup(DuplicatesGroupBase dg)
        {
            if (dg.Status == OperationStatus.InProgress) return;
            Collector.Duplicates.Remove(dg);
            if (dg.IsObsolete)
                ObsoleteGroupsCount--;
            RefreshView();
        }

        public void RemoveCurrentDuplicateGroup()
        {
            if (CollectionView.CurrentItem is DuplicatesGroupBase dg)
                RemoveDuplicateGroup(dg);
        }

        /// <summary>
        /// The obsolete groups are copied to a list first, so the collection is not enumerated
        /// while RemoveRange changes it; the counter is then reset to zero.
        /// </summary>
        public void RemoveAllObsoleteGroups()
        {
            Collector.Duplicates.RemoveRange(Collector.Duplicates.Where(dg => dg.IsObsolete).ToList());
            ObsoleteGroupsCount = 0;
            RefreshView();
        }

        /// <summary>
        /// Re-matches by content each selected group whose accuracy is only Possible; other
        /// selected groups are ignored. Without the advanced edition the command does nothing.
        /// </summary>
        public async void MatchByContent()
        {
            if (!HasAdvancedLicense) return;
            var dgs = _groupsListBox.SelectedItems
                                   .Cast<DuplicatesGroupBase>()
                                   .Where(dg => dg.Accuracy == DuplicateAccuracy.Possible).ToList();
            try
            {
                // A new token source is made for each run; CancelMatching cancels whichever source
                // was created last.
                var ct                       = NewCts().Token;
                // Raised by the number of groups before work starts and lowered by the same count
                // in finally, so overlapping runs keep an exact total.
                ConcurrentCheckCount        += dgs.Count;
                TaskbarService.ProgressValue = 0d;
                TaskbarService.ProgressState = TaskbarItemProgressState.Indeterminate;

                await Task.Factory.StartNew(() =>
                {
                    // Every group is marked in progress before any is checked. Files and folders
                    // shared by several groups are registered once in checkStats with each such
                    // group as a handler; the HashSet drops repeated stats for shared parents.
                    var checkStats   = new Dictionary<string, CheckStat>();
                    var groupElements = dgs.ToDictionary(dg => dg,
                                                         dg => new HashSet<CheckStat>(SetInProgress(dg, checkStats)));
                    RefreshTotalStats();

                    try
                    {
                        // Groups are checked one after another; a cancellation thrown from any of
                        // them ends the loop.
                        for (var i = 0; i < dgs.Count; i++)
                        {
                            var dg = dgs[i];
                            CheckDuplicates(dg, null, ct, groupElements[dg]);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Groups still marked in progress never started, so their status, counts
                        // and element locks are reset. A group cancelled mid-check was already
                        // reset by CheckDuplicates.
                        dgs.Where(dg => dg.Status == OperationStatus.InProgress).Apply(dg => SetDefault(dg, groupElements[dg], false));
                    }
                }, TaskCreationOptions.LongRunning);
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Counts the groups that the check left with one element or none, using the
                // IsObsolete value set by CheckDuplicates.
                ObsoleteGroupsCount          += dgs.Count(dg => dg.IsObsolete);
                ConcurrentCheckCount         -= dgs.Count;
                TaskbarService.ProgressState = TaskbarItemProgressState.None;
            }
        }

        /// <summary>
        /// Re-matches a single group using the given file as the reference: elements whose content
        /// differs from it are dropped from the group.
        /// </summary>
        public async void MatchByThisContent(FileElement fe)
        {
            try
            {
                ConcurrentCheckCount++;
                TaskbarService.ProgressState = TaskbarItemProgressState.Indeterminate;

                await Task.Factory.StartNew(() =>
                {
                    var elements = SetInProgress(fe.DuplicateGroup, new Dictionary<string, CheckStat>());
                    RefreshTotalStats();
                    CheckDuplicates(fe.DuplicateGroup, fe, NewCts().Token, elements);
                }, TaskCreationOptions.LongRunning);
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Counts this group as obsolete if the check left it with at most one element.
                if (fe.DuplicateGroup.IsObsolete)
                    ObsoleteGroupsCount++;
                ConcurrentCheckCount--;
                TaskbarService.ProgressState = TaskbarItemProgressState.None;
            }
        }

        /// <summary>
        /// Cancels only the token source from the most recent NewCts call; the search has its own
        /// source in Cts.
        /// </summary>
        public void CancelMatching() => _cts?.Cancel();

        /// <summary>
        /// Acts on the view's current item; the cast requires that item to be a duplicates group.
        /// </summary>
        public void DeselectGroup() => DeselectGroups(new[] {(DuplicatesGroupBase)CollectionView.CurrentItem});

        /// <summary>
        /// Works on the groups as the view enumerates them, in view order and after any filter the
        /// view applies, not on all collected groups.
        /// </summary>
        public void DeselectAll() => DeselectGroups(GetDuplicatesView());

        public void DeselectAllInSelectedGroup() => DeselectGroups(_groupsListBox.SelectedItems.Cast<DuplicatesGroupBase>());

        /// <summary>
        /// The first four selection commands act on the list box's selected groups, the InEach ones
        /// on every group in the view, and the InGroup ones on the current group only. Their casts
        /// assume file groups.
        /// </summary>
        public void SelectEarliestCopiesByCreation() => SelectCopies(_groupsListBox.SelectedItems.Cast<FileDuplicatesGroup>(), SelectionCriterionType.EarliestByCreation);

        public void SelectLatestCopiesByCreation() => SelectCopies(_groupsListBox.SelectedItems.Cast<FileDuplicatesGroup>(), SelectionCriterionType.LatestByCreation);

        public void SelectEarliestCopiesByModification() => SelectCopies(_groupsListBox.SelectedItems.Cast<FileDuplicatesGroup>(), SelectionCriterionType.EarliestByModification);

        public void SelectLatestCopiesByModification() => SelectCopies(_groupsListBox.SelectedItems.Cast<FileDuplicatesGroup>(), SelectionCriterionType.LatestByModification);

        public void SelectEarliestCopiesByCreationInEach() => SelectCopies(GetDuplicatesView(), SelectionCriterionType.EarliestByCreation);

        public void SelectLatestCopiesByCreationInEach() => SelectCopies(GetDuplicatesView(), SelectionCriterionType.LatestByCreation);

        public void SelectEarliestCopiesByModificationInEach() => SelectCopies(GetDuplicatesView(), SelectionCriterionType.EarliestByModification);

        public void SelectLatestCopiesByModificationInEach() => SelectCopies(GetDuplicatesView(), SelectionCriterionType.LatestByModification);

        public void SelectEarliestCopiesByCreationInGroup()
        {
            var dg = (FileDuplicatesGroup)CollectionView.CurrentItem;
            SelectCopies(new[] { dg }, SelectionCriterionType.EarliestByCreation);
        }

        public void SelectLatestCopiesByCreationInGroup()
        {
            var dg = (FileDuplicatesGroup)CollectionView.CurrentItem;
            SelectCopies(new[] { dg }, SelectionCriterionType.LatestByCreation);
        }

        public void SelectEarliestCopiesByModificationInGroup()
        {
            var dg = (FileDuplicatesGroup)CollectionView.CurrentItem;
            SelectCopies(new[] { dg }, SelectionCriterionType.EarliestByModification);
        }

        public void SelectLatestCopiesByModificationInGroup()
        {
            var dg = (FileDuplicatesGroup)CollectionView.CurrentItem;
            SelectCopies(new[] { dg }, SelectionCriterionType.LatestByModification);
        }

        /// <summary>
        /// Checks, in every group, the files located in the origin file's folder; the second
        /// variant also includes that folder's subfolders.
        /// </summary>
        public void SelectByThisLocationInEach(FileElement originElement) => SelectCopiesByLocationInEach(originElement, false);

        public void SelectByThisLocationAndSubInEach(FileElement originElement) => SelectCopiesByLocationInEach(originElement, true);

        /// <summary>
        /// Deletes every file of the current group after confirmation. Nothing happens while a
        /// deletion or a view refresh is running, or when no group is current.
        /// </summary>
        public async void DeleteGroup()
        {
            if (IsDeletion || CollectionView.IsRefreshing ||
                !(CollectionView.CurrentItem is DuplicatesGroupBase dg)) return;

            var dialog = new DialogViewModel {
                                                 Title         = Resources.Duplicates_DeleteGroup_Title,
                                                 Text          = Resources.Duplicates_DeleteGroup_Desc,
                                                 SubmitButtonName = Resources.Duplicates_DeleteGroup,
                                                 DiscardButtonName    = Resources.Cancel
                                             };
            
            if (_windowManager.ShowDialog(dialog) != true) return;
            
            // The position is kept so RefreshView can reselect near the same place; RefreshView
            // clamps it if the list got shorter.
            var cp = CollectionView.CurrentPosition;
            await DeleteElements(dg.Duplicates, true, false);
            RefreshView(cp);
        }

        public void OnDataElementChecked(ElementBase element) => RefreshByElementClick(element, true);

        public void OnDataElementUnchecked(ElementBase element) => RefreshByElementClick(element, false);

        /// <summary>
        /// For the view's check boxes, which call on a click only: a binding that checks a box as
        /// its row appears must not count again. The click has already set IsChecked.
        /// </summary>
        public void OnDataElementClicked(ElementBase element) => RefreshByElementClick(element, element.IsChecked);

        /// <summary>
        /// DeferRefresh batches the clear and the add, so the view re-sorts once when the using
        /// block ends. Call this after changing SortBy or SortDirection, since their setters do not
        /// re-sort; Count sorts each group by the path Duplicates.Count.
        /// </summary>
        public void ApplySorting()
        {
            if (CollectionView == null) return;
            using (CollectionView.DeferRefresh())
            {
                CollectionView.SortDescriptions.Clear();

                switch (SortBy)
                {
                    case SortBy.Name:
                        CollectionView.SortDescriptions.Add(new SortDescription("Name", SortDirection));
                        break;
                    case SortBy.Size:
                        CollectionView.SortDescriptions.Add(new SortDescription("Size", SortDirection));
                        break;
                    case SortBy.Count:
                        CollectionView.SortDescriptions.Add(new SortDescription("Duplicates.Count", SortDirection));
                        break;
                    default:
                        // Any SortBy value without a case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Collects the checked elements of every collected group, including groups the view hides.
        /// The view is refreshed at the kept position only if the dialog returns true.
        /// </summary>
        public void ShowSummary()
        {
            var cp = CollectionView.CurrentPosition;
            var vm = new ReadyToDeleteViewModel(CollectionView.SourceCollection.Cast<DuplicatesGroupBase>()
                                                .SelectMany(dg => dg.Duplicates.Where(de => de.IsChecked)),
                                                Collector, _settings, _license, _windowManager, _eventAggregator,
                                                _notificationService, TaskbarService);

            if (_windowManager.ShowDialog(vm) != true) return;
            RefreshView(cp);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Subscribes to aggregator messages only while the tab is active, and refreshes once
        /// because state changes made while inactive were not received.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _eventAggregator.SubscribeOnPublishedThread(this);
            RefreshView();
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Closing the tab, unlike only deactivating it, also cancels a running search and detaches
        /// the settings-copy handler.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            _eventAggregator.Unsubscribe(this);

            if (!close) return;
            Cts?.Cancel();
            PropertyChangedEventManager.RemoveHandler(this,               GroupsPagePropertyChanged,   nameof(IsChecking));
            PropertyChangedEventManager.RemoveHandler(this,               SearchPagePropertyChanged,   nameof(IsCalculating));
            PropertyChangedEventManager.RemoveHandler(DuplicatorSettings, OnDuplicatorSettingsChanged, string.Empty);
        }

        /// <summary>
        /// Overridden empty, so the Delete key does nothing on this tab.
        /// </summary>
        protected override void DelKeyDown(List<ElementBase> elements, bool toRecycleBin) { }

        #endregion

        #region Methods

        /// <summary>
        /// The handler is moved from the old clone to the new one, so a discarded copy no longer
        /// updates HasEqualDuplicatorSettings.
        /// </summary>
        private void CreateDuplicatorSettingsCopy()
        {
            PropertyChangedEventManager.RemoveHandler(DuplicatorSettings, OnDuplicatorSettingsChanged, string.Empty);
            DuplicatorSettings = _duplicatorSettingsInternal.Clone();
            PropertyChangedEventManager.AddHandler(DuplicatorSettings, OnDuplicatorSettingsChanged, string.Empty);
            NotifyOfPropertyChange(nameof(HasEqualDuplicatorSettings));
            NotifyOfPropertyChange(nameof(DuplicatorSettings));
        }

        /// <summary>
        /// Rebuilds the page from the collector's state: button and result texts, which page shows,
        /// totals and the current group. desiredGroupPosition is clamped to the last index, so with
        /// 3 groups a request for 5 becomes 2; an empty view leaves the current item unchanged.
        /// </summary>
        private void RefreshView(int desiredGroupPosition = 0)
        {
            if (IsCalculating) return;

            // Adjust tab page
            switch (Collector.DuplicatorState)
            {
                case DuplicatorState.None:
                    FindDuplicatesBtnText = Resources.Duplicates_Search;
                    SearchResult          = Resources.Duplicates_Result_NotRun;
                    SearchResultBtnText   = string.Empty;
                    ViewMode              = DuplicatesViewMode.Search;
                    break;
                case DuplicatorState.NoDuplicates:
                    FindDuplicatesBtnText = Resources.Duplicates_Search;
                    SearchResult          = Resources.Duplicates_Result_NotFound;
                    SearchResultBtnText   = string.Empty;
                    ViewMode              = DuplicatesViewMode.Search;
                    break;
                case DuplicatorState.HasDuplicates:
                    FindDuplicatesBtnText = Resources.Duplicates_RepeatSerach;
                    SearchResult          = Resources.Duplicates_Result_PrevSearch_p1_Detected;
                    // The leading space separates this part from SearchResult; the number shown is
                    // the collector's full group count.
                    SearchResultBtnText   = ' ' + string.Format(Resources.Duplicates_Result_PrevSearch_p2_Groups, Collector.Duplicates.Count);
                    // Results are shown only if the settings on the search page still equal those
                    // the groups were found with; otherwise the search page stays open.
                    ViewMode              = HasEqualDuplicatorSettings ? DuplicatesViewMode.Groups : DuplicatesViewMode.Search;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RefreshTotalStats();
            NotifyOfPropertyChange(nameof(ItemsCount));
            NotifyOfPropertyChange(nameof(TotalCheckedCount));
            NotifyOfPropertyChange(nameof(TotalCheckedSize));
            NotifyOfPropertyChange(nameof(CanActivateResultsPage));

            // A width of 0 hides the modified-date column when the last search matched by modified
            // date; NaN is WPF's auto width.
            if (Collector.DuplicatorSettings != null && Collector.DuplicatorSettings.MatchByModifiedDate)
            {
                DateModifiedColumnWidth = 0d;
            }
            else
            {
                DateModifiedColumnWidth = double.NaN;
            }
            
            var view = CollectionView;
            if (view == null || view.Count <= 0) return;
            if (desiredGroupPosition > view.Count - 1)
                desiredGroupPosition = view.Count - 1;
            view.MoveCurrentToPosition(desiredGroupPosition);
        }

        /// <summary>
        /// Enumerates the view, so its order and any filter apply, unlike the SourceCollection used
        /// for totals.
        /// </summary>
        private IEnumerable<DuplicatesGroupBase> GetDuplicatesView() => CollectionView.Cast<DuplicatesGroupBase>();

        private void SearchPagePropertyChanged(object sender, PropertyChangedEventArgs e) => NotifyOfPropertyChange(() => TabIsBusy);

        private void GroupsPagePropertyChanged(object sender, PropertyChangedEventArgs e) => NotifyOfPropertyChange(() => TabIsBusy);

        /// <summary>
        /// Any property change on the edited clone may change its comparison with the committed
        /// settings.
        /// </summary>
        private void OnDuplicatorSettingsChanged(object sender, PropertyChangedEventArgs e) => NotifyOfPropertyChange(nameof(HasEqualDuplicatorSettings));

        /// <summary>
        /// Checks all copies but one in each eligible group, skipping obsolete groups and groups
        /// that are not Ok. For an Earliest criterion the copies are ordered newest first and the
        /// newest is kept: created dates 1, 2, 3 are ordered 3, 2, 1, so 3 stays unchecked while 2
        /// and 1 are checked. Latest criteria order oldest first and keep the oldest.
        /// </summary>
        private void SelectCopies(IEnumerable<DuplicatesGroupBase> dgs, SelectionCriterionType criterion, bool refreshTotal = true)
        {
            dgs = dgs?.Where(dg => !dg.IsObsolete && dg.Status == OperationStatus.Ok).ToList();
            if (!(dgs?.Any() ?? false)) return;

            var orderEarliest = criterion == SelectionCriterionType.EarliestByCreation ||
                                criterion == SelectionCriterionType.EarliestByModification;
            var byCreation    = criterion == SelectionCriterionType.EarliestByCreation ||
                                criterion == SelectionCriterionType.LatestByCreation;
            // Set so the element notifications raised by the IsChecked changes below are not
            // counted a second time.
            _isGroupSelection = true;
            foreach (var d in dgs.Where(d => d.Status != OperationStatus.InProgress))
            {
                var toUncheck = !orderEarliest
                                    ? d.Duplicates.OrderBy(de => byCreation ? de.DateCreated : de.DateModified).ToList()
                                    : d.Duplicates.OrderByDescending(de => byCreation ? de.DateCreated : de.DateModified).ToList();

                // Uncheck one element to not lose a file in each group at least
                if (toUncheck.Count >= 1)
                    toUncheck[0].IsChecked = false;

                if (toUncheck.Count > 1)
                    for (int i = 1; i < toUncheck.Count; i++)
                        toUncheck[i].IsChecked = true;

                // Matches the loop above, where every element except the kept one is checked; a
                // one-element group gets zero.
                d.DuplicatesCheckedCount = d.Duplicates.Count - 1;
                RefreshCheckableInGroup(d);
            }
            _isGroupSelection = false;
            // SelectCopiesByLocationInEach passes false and refreshes the totals once, after all
            // groups.
            if (refreshTotal)
                RefreshTotalStats();
        }

        /// <summary>
        /// Checks each file whose location equals the origin's, or, with includeSubfolders, starts
        /// with that location plus a separator; the separator keeps C:\A from matching C:\AB.
        /// Groups being matched or obsolete are left untouched.
        /// </summary>
        private void SelectCopiesByLocationInEach(FileElement originElement, bool includeSubfolders)
        {
            _isGroupSelection = true;
            // Groups being checked by content or obsolete are left as they are, as SelectCopies
            // leaves them.
            foreach (var @group in GetDuplicatesView().Where(dg => !dg.IsObsolete && dg.Status != OperationStatus.InProgress))
            {
                int groupChecked = 0;
                foreach (var fileElement in @group.Duplicates)
                {
                    fileElement.IsChecked = fileElement.Location == originElement.Location
                                            || includeSubfolders && fileElement.Location.StartsWith($"{originElement.Location}{Path.DirectorySeparatorChar}");
                    if (fileElement.IsChecked)
                        groupChecked++;
                }

                // If every file in a group matched, no copy would be kept, so the group is
                // re-selected to keep only its earliest-created file.
                if (groupChecked == @group.Duplicates.Count)
                {
                    // Check all copies except the earliest by creation
                    SelectCopies(new[] { @group }, SelectionCriterionType.LatestByCreation, false);
                }
                else
                {
                    // Otherwise the matched count is stored as it is, and the lock on a last
                    // unchecked copy is recomputed.
                    @group.DuplicatesCheckedCount = groupChecked;
                    RefreshCheckableInGroup(@group);
                }
            }
            _isGroupSelection = false;
            RefreshTotalStats();
        }

        /// <summary>
        /// Unchecks every element of each group not being matched by content, resets the group's
        /// count and unlocks its elements.
        /// </summary>
        private void DeselectGroups(IEnumerable<DuplicatesGroupBase> dgs)
        {
            _isGroupSelection = true;
            foreach (var duplicatesGroup in dgs.Where(d => d.Status != OperationStatus.InProgress))
            {
                foreach (var fileElement in duplicatesGroup.Duplicates)
                {
                    fileElement.IsChecked = false;
                }

                duplicatesGroup.DuplicatesCheckedCount = 0;
                RefreshCheckableInGroup(duplicatesGroup);
            }
            _isGroupSelection = false;
            RefreshTotalStats();
        }

        /// <summary>
        /// Moves a group's checked count by one for a single user click and relocks its elements.
        /// The call is ignored during bulk selection, for elements without a group, and for groups
        /// being matched by content, whose elements are locked and reset.
        /// </summary>
        private void RefreshByElementClick(DuplicableItem element, bool checkOrUncheck)
        {
            if (_isGroupSelection) return;
            var dg = element.DuplicateGroup;
            if (dg == null || dg.Status == OperationStatus.InProgress) return;

            dg.DuplicatesCheckedCount += checkOrUncheck ? 1 : -1;
            RefreshCheckableInGroup(dg);
            RefreshTotalStats();
        }

        /// <summary>
        /// Keeps at least one copy per group: when exactly one element is unchecked it is made
        /// uncheckable, so the user cannot check them all. With 3 elements and 2 checked, the third
        /// is locked; unchecking one of the two unlocks all three.
        /// </summary>
        private void RefreshCheckableInGroup(DuplicatesGroupBase dg)
        {
            if (dg.Duplicates.Count(de => de.IsChecked) == dg.Duplicates.Count - 1)
            {
                var uncheckedElement = dg.Duplicates.SingleOrDefault(de => !de.IsChecked);
                if (uncheckedElement != null)
                    uncheckedElement.IsCheckable = false;
                foreach (var fileElement in dg.Duplicates.Where(de => de.IsChecked))
                    fileElement.IsCheckable = true;
            }
            else
            {
                foreach (var fileElement in dg.Duplicates)
                    fileElement.IsCheckable = true;
            }
        }

        /// <summary>
        /// Totals cover every group in the source collection, not just those in the view. Three
        /// checked files of 10, 20 and 30 bytes give 60, shown through ToFileSize with two
        /// decimals.
        /// </summary>
        private void RefreshTotalStats()
        {
            var copiesForDel = CollectionView.SourceCollection.Cast<DuplicatesGroupBase>()
                                                   .SelectMany(group => group.Duplicates.Where(de => de.IsChecked)).ToList();
            HasCopiesForDelete = copiesForDel.Any();
            _totalCheckedCount = copiesForDel.Count;

            _totalCheckedSize = 0;
            foreach (var elementCopy in copiesForDel)
                _totalCheckedSize += elementCopy.Size;

            NotifyOfPropertyChange(nameof(TotalCheckedCount));
            NotifyOfPropertyChange(nameof(TotalCheckedSize));
        }

        #region Exclusivity handling

        /// <summary>
        /// Disposes the previous source and stores a new one, which CancelMatching then cancels.
        /// </summary>
        private CancellationTokenSource NewCts()
        {
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
            return _cts;
        }

        /// <summary>
        /// Marks the group in progress with no checked copies, and locks each of its elements
        /// together with all their parents. It returns one stat per element or ancestor visited,
        /// repeating the stat of a parent that several elements share.
        /// </summary>
        private static IList<CheckStat> SetInProgress(DuplicatesGroupBase dg, IDictionary<string, CheckStat> globalStats)
        {
            dg.Status              = OperationStatus.InProgress;
            dg.DuplicatesCheckedCount = 0;

            return dg.Duplicates.SelectMany(element => SetInProgressWithParents(element, dg, globalStats)).ToList();
        }

        /// <summary>
        /// Walks from the element up through its parents, keyed by FullName. The first group to
        /// reach a path locks and unchecks that element and records a stat; a later group only adds
        /// itself as a handler. For two groups with files in the same folder, that folder's stat
        /// ends up with both groups.
        /// </summary>
        private static IEnumerable<CheckStat> SetInProgressWithParents(ElementBase element, DuplicatesGroupBase dg, IDictionary<string, CheckStat> globalStats)
        {
            var    e      = element;
            var result = new List<CheckStat>();

            while (e != null)
            {
                CheckStat stat;
                if (!globalStats.TryGetValue(e.FullName, out var globalStat))
                {
                    e.Status      = OperationStatus.InProgress;
                    e.IsCheckable = false;
                    e.IsChecked   = false;
                    stat          = new CheckStat(e) { Handlers = { dg } };
                    globalStats.Add(e.FullName, stat);
                }
                else
                {
                    stat = globalStat;
                    globalStat.Handlers.Add(dg);
                }

                result.Add(stat);
                e = e.Parent;
            }

            return result;
        }

        /// <summary>
        /// Releases the group's hold on each stat and restores an element only when no other group
        /// still holds it; in the two-group example, the shared folder stays locked until both
        /// groups are released. With onlyElements true, the group's status is left as the caller
        /// set it.
        /// </summary>
        private static void SetDefault(DuplicatesGroupBase dg, IEnumerable<CheckStat> elements, bool onlyElements)
        {
            if (!onlyElements)
            {
                dg.Status    = OperationStatus.Ok;
                dg.DuplicatesCheckedCount = 0;
            }

            elements.Apply(e =>
            {
                e.Handlers.Remove(dg);
                if (e.Handlers.Count > 0)
                    return;
                e.Element.Status      = OperationStatus.Ok;
                e.Element.IsCheckable = true;
                e.Element.IsChecked   = false;
            });
        }

        #endregion

        /// <summary>
        /// Reads a content stamp for each file in order and removes every file whose stamp differs
        /// from the first one read. It then marks the group precise, recomputes its size and flags
        /// it obsolete if one element or none remains. A cancellation resets the percent and is
        /// rethrown; other errors become the group's status message.
        /// </summary>
        private void CheckDuplicates(DuplicatesGroupBase dg, FileElement referenceElement, CancellationToken ct,
                                     IEnumerable<CheckStat> originElements)
        {
            string error = null;
            try
            {
                var inputCollection = PushOutReferenceInTop(dg, referenceElement);
                // Change notifications of the group's collection are off during the removals;
                // finally turns them back on and follows with a single Refresh.
                dg.Duplicates.IsNotifying = false;
                long current              = 0L;
                var  total                = inputCollection.Sum(d => d.Size);
                // Bytes read are added up across all files: with 200 bytes in total, 50 read so
                // far gives a Percent of 25.
                var  progress             = new ByteProgress(ByteReportType.Increment, i =>
                {
                    current += i;
                    dg.Percent =  Math.Round(current / (decimal)total * 100);
                });

                string compareStamp = null;
                for (int i = 0; i < inputCollection.Count; i++)
                {
                    var fe = inputCollection[i];
                    if (fe is null)
                        continue;

                    var stamp = Dorrimex.Services.Implementations.Collector.GetContentStamp(fe, progress, ct);

                    // The first file read sets the stamp to match, so the reference element, or
                    // the earliest-created file when there is none, decides which files stay.
                    if (compareStamp is null)
                        compareStamp = stamp;
                    if (stamp != compareStamp)
                    {
                        // A mismatching file leaves the group and loses its group link; i is
                        // stepped back because RemoveAt shifts the next file into the current
                        // index.
                        dg.Duplicates.Remove(fe);
                        fe.DuplicateGroup = null;
                        inputCollection.RemoveAt(i);
                        i--;
                    }
                }

                dg.Accuracy               = DuplicateAccuracy.Precise;
                dg.Size                   = dg.Duplicates.Sum(d => d.Size);
                dg.IsObsolete             = dg.Duplicates.Count <= 1;
            }
            catch (OperationCanceledException)
            {
                dg.Percent = 0M;
                throw;
            }
            catch (Exception exception)
            {
                _logger.Warn(exception, $"Unable to check \"{dg.Name}\" duplicate group.");
                error      = exception.Message;
                dg.Percent = 0M;
            }
            finally
            {
                // Notifications come back on every exit path too, so a cancelled or failed check
                // does not leave them off.
                dg.Duplicates.IsNotifying = true;
                dg.Duplicates.Refresh();
                // The status is Ok even after a cancellation, since only the general catch sets
                // error; MatchByContent relies on this to tell started groups from untouched ones.
                dg.Status        = string.IsNullOrEmpty(error) ? OperationStatus.Ok : OperationStatus.Fail;
                dg.StatusMessage = error;
                // Releases only the element locks, because the group status was just set above.
                SetDefault(dg, originElements, true);
            }
        }

        /// <summary>
        /// Without a reference, the elements are ordered by creation date. With one, the reference
        /// is swapped into index 0, so [a, b, r] becomes [r, b, a]; a reference not found in the
        /// group is inserted at the top.
        /// </summary>
        private static List<FileElement> PushOutReferenceInTop(DuplicatesGroupBase dg, FileElement referenceElement)
        {
            List<FileElement> elements = referenceElement is null
                                             ? dg.Duplicates.OrderBy(de => de.DateCreated).ToList()
                                             : dg.Duplicates.ToList();

            if (referenceElement is null) 
                return elements;
            
            var index = elements.FindIndex(d => d == referenceElement);
            if (index > 0)
            {
                // Swap with top
                elements[index] = elements[0];
                elements[0]     = referenceElement;
            }
            else if (index != 0)
            {
                // If element was not found, insert it at the top
                elements.Insert(0, referenceElement);
            }

            return elements;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Ordering used by SelectCopies: Earliest criteria check the earlier copies and Latest
        /// criteria the later ones, by creation or by modification date.
        /// </summary>
        private enum SelectionCriterionType
        {
            EarliestByCreation,
            LatestByCreation,
            EarliestByModification,
            LatestByModification
        }

        /// <summary>
        /// Shared lock record for one element or folder during content checks; Handlers holds the
        /// groups that still need it locked.
        /// </summary>
        private class CheckStat
        {
            public CheckStat(ElementBase element)
            {
                Element  = element;
                Handlers = new HashSet<DuplicatesGroupBase>();
            }

            public ElementBase              Element  { get; }
            public HashSet<DuplicatesGroupBase> Handlers { get; }
        }

        #endregion
    }
}
