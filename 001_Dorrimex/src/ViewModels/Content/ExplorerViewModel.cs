/*
 * Lets the user browse a directory tree inside a tab. The collector's current content is shown
 * through a sorted, filterable collection view. Entering a directory swaps that content for the
 * directory's children, and leaving it shows its parent's children. A stack of entered
 * directories, each paired with the list index that was selected before it was entered, gives the
 * current location and the Back state, and restores the selection on the way up. The location is
 * also passed to a parent ContentViewModel whenever it changes or the tab activates, and cleared
 * on deactivation.
 */
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using System.Collections;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Core.Filters;
using static System.Windows.Application;
using Action = System.Action;
using Rect = System.Windows.Rect;


namespace Dorrimex.ViewModels.Content
{
    internal sealed class ExplorerViewModel : TabViewModel
    {
        /// <summary>
        /// Each entry is a directory that was entered, paired with the list index to restore when
        /// it is left again; the top entry is the current directory.
        /// </summary>
        private readonly Stack<(DirectoryElement de, int index)> _browseStack;
        private bool _canBack;
        private SizePercentType _percentOf;

        public ExplorerViewModel() { }

        public ExplorerViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, ICollector collector, ILicense license, ISettingsService settings, INotificationService notificationService, FilterCollection filters) : base(eventAggregator, windowManager, collector, license, settings, notificationService, filters)
        {
            // The view wraps the first content list. Before each refresh it runs the base
            // filter-index builder, and it sorts its items with ElementComparer.
            Collector.RefreshContent(true);
            CollectionView = new ListCollectionViewEx(Collector.ContentElements[0])
            {
                BeforeRefreshAction = CollectionViewExecuteBeforeRefresh,
                CustomSort = new ElementComparer()
            };

            // Breadcrumb navigation
            _browseStack = new Stack<(DirectoryElement de, int index)>(100);

            // When the content is one top-level directory, that directory becomes the root and is
            // entered at once. The CanBack check then keeps the root off the Back path.
            if (Collector.AllElementsInOne && Collector.ContentElements[0].Count == 1)
            {
                RootDirectory = Collector.ContentElements[0][0] as DirectoryElement;
                BrowseDown(RootDirectory); // Get into the DE
            }

            PercentOf = SizePercentType.Folder;
        }

        public override Geometry Icon { get; } = Current.TryFindResource("Geometry.Explorer") as Geometry;

        public override bool TabIsBusy { get => false; }

        public bool CanBack
        {
            get => _canBack;
            set
            {
                if (Equals(value, _canBack)) return;
                _canBack = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Null while the stack is empty, which means the top-level content is shown rather than a
        /// directory's children.
        /// </summary>
        public DirectoryElement CurrentDirectory => _browseStack.Count > 0 ? _browseStack.Peek().de : null;

        /// <summary>
        /// The location column is 200 wide only at the top level and collapses to 0 inside a
        /// directory.
        /// </summary>
        public int LocationColumnWidth => CurrentDirectory == null ? 200 : 0;

        private DirectoryElement RootDirectory { get; }

        public SizePercentType[] PercentOfTypes => (SizePercentType[])System.Enum.GetValues(typeof(SizePercentType));

        public SizePercentType PercentOf
        {
            get => _percentOf;
            set
            {
                if (value == _percentOf) return;
                _percentOf = value;
                NotifyOfPropertyChange();
            }
        }

        public override void DoubleClickElement(ElementBase element)
        {
            if (element.IsDir) BrowseDown((DirectoryElement) element);
            else ExploreElement(element, true);
        }

        public void Back()
        {
            BrowseUp();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Publishes the current location before base activation; it is null at the top level.
            SetCurrentLocationOnParentView(CurrentDirectory?.FullName);

            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            SetCurrentLocationOnParentView(null);
        }

        protected override void EnterKeyDown(ElementBase element)
        {
            DoubleClickElement(element);
        }

        protected override void BackspaceKeyDown(ElementBase element)
        {
            // Guards BrowseUp, whose Pop needs a non-empty stack.
            if (!CanBack) return;

            BrowseUp();
        }

        private async void BrowseDown(DirectoryElement de)
        {
            if (de == null) return;

            // Back stays disabled while the new content refreshes and is recomputed once it is
            // selected.
            CanBack = false;
            // Saves the index selected in the list being left, so BrowseUp can restore it; the new
            // list then starts at index 0.
            _browseStack.Push((de, LastGoodListBoxSelectedIndex));
            NotifyOfPropertyChange("CurrentDirectory");
            SetCurrentLocationOnParentView(CurrentDirectory?.FullName);
            LastGoodListBoxSelectedIndex = 0;
            // Cached filter results belong to the old list, so they are dropped and the filters
            // run again over the children on the next refresh.
            FilteredCache.Clear();
            Collector.SetContent(de.ChildElements, 0);
            await CollectionView.WaitForRefreshAsync();
            SelectCurrentListBoxItem();
            // Back is allowed only inside a non-root directory that either has a parent or belongs
            // to an all-in-one collection. For example, right after the constructor enters a
            // single root, current equals root, so Back stays disabled.
            CanBack = CurrentDirectory != null && (CurrentDirectory.Parent != null || Collector.AllElementsInOne) && RootDirectory != CurrentDirectory;
            NotifyOfPropertyChange(nameof(LocationColumnWidth));
        }

        private async void BrowseUp()
        {
            CanBack = false;
            // After the pop, CurrentDirectory is the entry below it, or null when the stack is now
            // empty, which returns to the top level.
            var (de, lastIndex) = _browseStack.Pop();
            NotifyOfPropertyChange("CurrentDirectory");
            SetCurrentLocationOnParentView(CurrentDirectory?.FullName);
            LastGoodListBoxSelectedIndex = lastIndex;
            FilteredCache.Clear();
            // Shows the siblings of the directory just left by loading its parent's children. A
            // directory without a parent yields null content.
            Collector.SetContent(((DirectoryElement) de.Parent)?.ChildElements, 0);
            await CollectionView.WaitForRefreshAsync();
            SelectCurrentListBoxItem();
            CanBack = CurrentDirectory != null && (CurrentDirectory.Parent != null || Collector.AllElementsInOne) && RootDirectory != CurrentDirectory;
            NotifyOfPropertyChange(nameof(LocationColumnWidth));
        }

        private void SetCurrentLocationOnParentView(string currentLocation)
        {
            if (Parent is ContentViewModel viewModel)
            {
                viewModel.CurrentLocation = currentLocation;
            }
        }

        /// <summary>
        /// Sorts directories before files, then larger sizes first. For example, files of 500 and
        /// 100 compare as -1, so 500 comes first, and a directory of size 10 still precedes a file
        /// of size 500. Objects that are not elements compare as equal.
        /// </summary>
        public class ElementComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if (!(x is ElementBase b1)) return 0;
                if (!(y is ElementBase b2)) return 0;

                if (b1 is DirectoryElement && b2 is FileElement) return -1;
                if (b1 is FileElement && b2 is DirectoryElement) return 1;

                if (b1.Size == b2.Size) return 0;
                return b1.Size > b2.Size ? -1 : 1;
            }
        }
    }
}
