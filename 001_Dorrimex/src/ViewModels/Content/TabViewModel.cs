/*
 * Base for content tabs that adds search text, the shared filter set and a side pane to an
 * operational list view. Filtering runs in two stages. Filter installs a predicate on the
 * collection view that admits items whose key is in the view's FilterIndex. The before-refresh
 * methods fill an index from FilteredCache, the items that passed the enabled filters, keeping
 * only those matching the search text. Clearing FilteredCache, as TriggerFiltering and subclasses
 * do, makes the next refresh re-run the filters over the source, while a plain Search reuses the
 * cache. Filter events are handled only while the tab is active.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Core;
using Dorrimex.Core.Filters;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Content.Pane;
using Caliburn.Micro;
using Serilog;


namespace Dorrimex.ViewModels.Content
{
    internal abstract class TabViewModel : OperationalViewModel
    {
        protected Dorrimex.Core.Filters.FilterCollection Filters;
        /// <summary>
        /// Holds items that passed the enabled filters, keyed by FullName for elements or Name for
        /// duplicate groups. Search text is not applied here, so entries stay valid across search
        /// changes.
        /// </summary>
        protected readonly ConcurrentDictionary<string, OperationalItem> FilteredCache;

        private readonly FilterViewModel _filterViewModel;
        private readonly DetailsViewModel _detailsViewModel;

        private string _searchString;
        /// <summary>
        /// Set while search and filters are cleared together, so the intermediate filter runs are
        /// skipped.
        /// </summary>
        private bool _ignoreFilterAwareEvents;

        protected TabViewModel() { }

        protected TabViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, ICollector collector, ILicense license, ISettingsService settings, INotificationService notificationService, FilterCollection filters) : base(windowManager, collector, settings, notificationService)
        {
            Filters = filters;
            FilteredCache = new ConcurrentDictionary<string, OperationalItem>();
            _filterViewModel = new FilterViewModel(filters, license, eventAggregator);
            _detailsViewModel = new DetailsViewModel();
            PaneViewModel = new PaneViewModel();
            // The filter pane is always present; the details pane is added and removed as the
            // selection changes.
            PaneViewModel.Items.Add(_filterViewModel);
        }

        public abstract bool TabIsBusy { get; }

        public virtual Geometry Icon { get; } = Application.Current.TryFindResource("Geometry.Default") as Geometry;

        public virtual int? ItemsCount
        {
            // Counts all source items, while FilteredItemsCount counts what the view shows; both
            // are null when there is no view.
            get => ((IList) CollectionView?.SourceCollection)?.Count;
        }

        public virtual int? FilteredItemsCount
        {
            get => CollectionView?.Count;
        }

        public PaneViewModel PaneViewModel { get; }

        public bool CanClearSearch
        {
            get => !string.IsNullOrEmpty(SearchString);
        }

        public bool CanDisableFilters
        {
            get => Filters.IsEnabled;
        }

        public bool CanClearSearchAndDisableFilters
        {
            get => CanClearSearch || CanDisableFilters;
        }

        public string SearchString {
            get => _searchString;
            set {
                if (value == _searchString)
                {
                    return;
                }

                _searchString = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(CanClearSearch));
                NotifyOfPropertyChange(nameof(CanClearSearchAndDisableFilters));
            }
        }

        public override void OnListBoxSelectionChanged(IList selectedItems)
        {
            if (selectedItems.Count > 0)
            {
                // The details pane is added only once while something is selected, and removed
                // when the selection becomes empty.
                if (!PaneViewModel.Items.Contains(_detailsViewModel))
                {
                    PaneViewModel.Items.Add(_detailsViewModel);
                }
            }
            else PaneViewModel.Items.Remove(_detailsViewModel);

            // Every items pane receives the selected items that are ElementBase; other selected
            // objects are left out.
            PaneViewModel?.Items.OfType<IItemsPane>().Apply(x => x.SetItems(selectedItems.OfType<ElementBase>()));

            base.OnListBoxSelectionChanged(selectedItems);
        }

        /// <summary>
        /// Search request from UI
        /// </summary>
        public void Search()
        {
            if (_ignoreFilterAwareEvents)
            {
                return;
            }

            // Only the predicate is reset and FilteredCache is kept, so the cached filter results
            // are reused and just the search text is checked again.
            Filter();
        }

        public void ClearSearch()
        {
            SearchString = string.Empty;
        }

        public void DisableFilters()
        {
            Filters.IsEnabled = false;
        }

        public void ClearSearchAndDisableFilters()
        {
            // Do not fire a lot of filter-cache refreshes
            _ignoreFilterAwareEvents = true;
            ClearSearch();
            DisableFilters();
            // A single filtering pass replaces the suppressed ones. With search empty and filters
            // off, it clears the cache and removes the predicate.
            TriggerFiltering();
            _ignoreFilterAwareEvents = false;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            PaneViewModel.ActivateWith(this);
            // Filter changes are handled only while the tab is active; the handler is removed
            // again on deactivation.
            Filters.FiltersChanged += OnFiltersChanged;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            PaneViewModel.DeactivateWith(this);
            Filters.FiltersChanged -= OnFiltersChanged;
        }

        protected override void OnCollectionViewChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionViewChanged(sender, e);
            NotifyOfPropertyChange(nameof(ItemsCount));
            NotifyOfPropertyChange(nameof(FilteredItemsCount));
        }

        protected override void OnCollectionViewRefreshChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnCollectionViewRefreshChanged(sender, e);
            // The filter pane shows as busy for exactly as long as the view is refreshing.
            _filterViewModel.IsBusy = CollectionView.IsRefreshing;
        }

        protected void OnFiltersChanged(object sender, EventArgs e)
        {
            if (_ignoreFilterAwareEvents == false)
            {
                TriggerFiltering();
            }
        }

        /// <summary>
        /// An empty search never excludes anything. Otherwise the match is a case-insensitive
        /// substring test, e.g. search "doc" finds "MyDocs.txt" at index 2, so that name is kept.
        /// </summary>
        protected bool NotMeetSearchCriteria(string text) =>
            !string.IsNullOrEmpty(SearchString) &&
            text.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) < 0;

        protected void CollectionViewExecuteBeforeRefresh(CancellationToken ct, HashSet<string> filterIndex)
        {
            if (CollectionView?.Filter == null)
            {
                return;
            }

            // The index is rebuilt from scratch on every refresh.
            filterIndex.Clear();

            if (FilteredCache.Count == 0)
            {
                var actualFilters = Filters.GetActualFilters();

                // Iterates a snapshot list, so the source can change without breaking this loop.
                foreach (ElementBase element in CollectionView.SourceCollection.Cast<ElementBase>().ToList())
                {
                    if (ct.IsCancellationRequested)
                    {
                        // A partly built cache is discarded before throwing, so the next refresh
                        // rebuilds it fully instead of trusting an incomplete set.
                        FilteredCache.Clear();
                        ct.ThrowIfCancellationRequested();
                    }

                    // With filters disabled every element qualifies; otherwise one matching active
                    // filter is enough.
                    if (Filters.IsEnabled == false || actualFilters.Any(f => f.Check(element)))
                    {
                        // TryAdd keeps the first element for a FullName and ignores later
                        // duplicates.
                        FilteredCache.TryAdd(element.FullName, element);

                        if (NotMeetSearchCriteria(element.Name) == false)
                        {
                            filterIndex.Add(element.FullName);
                        }
                    }
                }
            }
            else
            {
                // The cache is already complete, so only the search text is checked. On
                // cancellation the cache is left intact.
                foreach (var kvp in FilteredCache)
                {
                    ct.ThrowIfCancellationRequested();
                    var element = (ElementBase) kvp.Value;
                    if (NotMeetSearchCriteria(element.Name) == false)
                    {
                        filterIndex.Add(element.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Same two-path index build as CollectionViewExecuteBeforeRefresh, but for duplicate
        /// groups keyed by Name.
        /// </summary>
        protected void CollectionViewExecuteBeforeRefreshDg(CancellationToken ct, HashSet<string> filterIndex)
        {
            if (CollectionView?.Filter == null)
            {
                return;
            }

            filterIndex.Clear();

            if (FilteredCache.Count == 0)
            {
                var actualFilters = Filters.GetActualFilters();

                foreach (DuplicatesGroupBase dg in CollectionView.SourceCollection.Cast<DuplicatesGroupBase>().ToList())
                {
                    if (ct.IsCancellationRequested)
                    {
                        FilteredCache.Clear();
                        ct.ThrowIfCancellationRequested();
                    }

                    if (Filters.IsEnabled == false || actualFilters.Any(f => f.Check(dg)))
                    {
                        FilteredCache.TryAdd(dg.Name, dg);

                        if (NotMeetSearchCriteria(dg.Name) == false)
                        {
                            filterIndex.Add(dg.Name);
                        }
                    }
                }
            }
            else
            {
                foreach (var kvp in FilteredCache)
                {
                    ct.ThrowIfCancellationRequested();
                    var element = (DuplicatesGroupBase) kvp.Value;
                    if (NotMeetSearchCriteria(element.Name) == false)
                    {
                        filterIndex.Add(element.Name);
                    }
                }
            }
        }

        protected void Filter()
        {
            if (string.IsNullOrEmpty(SearchString) && Filters.IsEnabled == false)
            {
                // A null predicate lets the view show every source item.
                CollectionView.Filter = null;
            }
            else
            {
                CollectionView.Filter = o =>
                {
                    var oi = (OperationalItem) o;
                    string fullName;

                    switch (oi)
                    {
                        case ElementBase e:
                            fullName = e.FullName;
                            break;
                        case DuplicatesGroupBase dg:
                            fullName = dg.Name;
                            break;
                        default:
                            // Only elements and duplicate groups have a key; any other item type
                            // throws.
                            throw new ArgumentOutOfRangeException();
                    }

                    return CollectionView.FilterIndex.Contains(fullName);
                };
            }
        }

        private void TriggerFiltering()
        {
            // The filter set may have changed, so cached results are dropped and the next refresh
            // re-runs the filters over the whole source.
            FilteredCache.Clear();
            Filter();
            NotifyOfPropertyChange(nameof(CanDisableFilters));
            NotifyOfPropertyChange(nameof(CanClearSearchAndDisableFilters));
        }
    }
}
