/*
 * Lists the files queued for deletion and deletes them, either to the recycle bin or permanently.
 * Before that, the user can search the list, exclude selected entries, or collapse groups of
 * duplicates into their parent folders. _originalDuplicates holds the file list,
 * _collapsedDuplicates holds its folder-collapsed form, and LoadDuplicates fills _elements, shown
 * through CollectionView, from whichever one the folder option selects. Excluded entries wait in
 * _removedFromView and are pruned from both lists the next time LoadDuplicates runs, on a
 * background task that is cancelled when the screen closes. After a delete, the deleted elements
 * are removed from all three lists, and the screen closes once none are left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Shell;
using Dorrimex.Core;
using Dorrimex.Core.Messages;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Content.Utilities
{
    internal sealed partial class ReadyToDeleteViewModel : OperationalViewModel, IHandle<LicenseReloadedMessage>
    {
        private readonly ILicense _license;
        private readonly BindableCollection<ElementBase> _elements;
        /// <summary>
        /// Starts as the files passed in; entries leave it only when they are deleted or when an
        /// exclusion is applied.
        /// </summary>
        private readonly List<ElementBase> _originalDuplicates;
        /// <summary>
        /// Exclusions already removed from the view but not yet applied to the two master lists.
        /// </summary>
        private readonly Queue<ElementBase> _removedFromView;

        /// <summary>
        /// Replaced by a new set each time collapsing runs, rather than edited in place.
        /// </summary>
        private HashSet<ElementBase> _collapsedDuplicates;
        private CancellationTokenSource _cts;
        private bool _isDeleteFoldersIfPossible;
        private bool _isBusy;
        private bool _canExcludeFromDeletionQueue;
        private string _searchString;
        private bool _isMoveToRecycleBin = true;

        public ReadyToDeleteViewModel()
        {
            // Outside the designer this constructor assigns nothing.
            if (!View.InDesignMode) return;

            _elements = new BindableCollection<ElementBase>
            {
                DirectoryElement.Dummy("C:\\Windows"),
                FileElement.Dummy("C:\\Windows\\explorer.exe", 0)
            };

            CollectionView = new ListCollectionViewEx(_elements);
        }

        public ReadyToDeleteViewModel(
            IEnumerable<FileElement> fileElements,
            ICollector collector,
            ISettingsService settings,
            ILicense license,
            IWindowManager windowManager,
            IEventAggregator eventAggregator,
            INotificationService notificationService,
            ITaskbarService taskbarService)
            : base(windowManager, collector, settings, notificationService)
        {
            eventAggregator.SubscribeOnPublishedThread(this);
            TaskbarService = taskbarService;

            _license = license;
            // ToList gives this view model its own list, which it then shrinks on exclusion and
            // deletion.
            _originalDuplicates = fileElements.Cast<ElementBase>().ToList();
            _collapsedDuplicates = new HashSet<ElementBase>();
            _removedFromView = new Queue<ElementBase>();
            _elements = new BindableCollection<ElementBase>();

            CollectionView = new ListCollectionViewEx(_elements)
            {
                CustomSort = new ExplorerViewModel.ElementComparer()
            };

            // At construction, with the folder option off and nothing excluded, this only copies
            // _originalDuplicates into _elements.
            LoadDuplicates();
        }

        public ITaskbarService TaskbarService { get; }
        public int? ItemsCount => _elements.Count;
        public int? FilteredItemsCount => CollectionView?.Count;

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (value == _searchString) return;
                _searchString = value;
                NotifyOfPropertyChange();
            }
        }


        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(CanDeleteElements));
                // Any change of busy state clears the exclude ability, so entries must be selected
                // again before they can be excluded.
                CanExcludeFromDeletionQueue = false;
                TaskbarService.ProgressState = _isBusy ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.None;
            }
        }

        public bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;

        public bool IsMoveToRecycleBin
        {
            get => _isMoveToRecycleBin;
            set
            {
                if (value == _isMoveToRecycleBin) return;
                _isMoveToRecycleBin = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(DeleteBtnContent));
            }
        }

        public bool IsDeleteFoldersIfPossible
        {
            get => _isDeleteFoldersIfPossible;
            set
            {
                if (value == _isDeleteFoldersIfPossible) return;
                _isDeleteFoldersIfPossible = value;
                NotifyOfPropertyChange();
                // Toggling rebuilds the visible list; turning the option on while no collapsed set
                // exists also starts collapsing.
                LoadDuplicates();
            }
        }

        public bool CanExcludeFromDeletionQueue
        {
            get => _canExcludeFromDeletionQueue;
            set
            {
                if (value == _canExcludeFromDeletionQueue) return;
                _canExcludeFromDeletionQueue = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Nothing can be deleted while the filtered view is empty or work is running.
        /// </summary>
        public bool CanDeleteElements => !CollectionView.IsEmpty && !IsBusy;

        public string DeleteBtnContent
        {
            get
            {
                return IsMoveToRecycleBin
                    ? Resources.ReadyToDelete_ToRecycleBin
                    : Resources.ReadyToDelete_DeletePermanently;
            }
        }


        public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken) => NotifyOfPropertyChange(nameof(HasAdvancedLicense));
        public override void OnListBoxSelectionChanged(IList selectedItems)
        {
            base.OnListBoxSelectionChanged(selectedItems);
            // Exclusion is offered only when something is selected and nothing is running.
            CanExcludeFromDeletionQueue = !IsBusy && selectedItems.Count > 0;
        }

        public void ExcludeFromDeletionQueue()
        {
            // The selection is copied first because removing items from _elements changes
            // ListBox.SelectedItems while it is being read.
            var selected = ListBox.SelectedItems.Cast<ElementBase>().ToList();
            if (!selected.Any()) return;

            _elements.IsNotifying = false;
            selected.Apply(element =>
            {
                if (_elements.Remove(element))
                {
                    // Only elements that were actually in _elements are queued, so each excluded
                    // entry is queued once.
                    _removedFromView.Enqueue(element);
                }
            });

            _elements.IsNotifying = true;
            _elements.Refresh();
        }

        public async void DeleteElements()
        {
            // A deletion already in progress makes this call return immediately.
            if (IsDeletion) return;

            IsBusy = true;
            // Only the entries the current search shows are deleted; entries hidden by the filter
            // stay in the list.
            var result = await DeleteElements(CollectionView.Cast<ElementBase>().ToList(), IsMoveToRecycleBin, true);
            // The set gives quick Contains checks for the three removals below.
            var deleted = new HashSet<ElementBase>(result);

            if (!deleted.Any())
            {
                IsBusy = false;
                return;
            }

            _elements.RemoveRange(deleted);
            _originalDuplicates.RemoveAll(d => deleted.Contains(d));
            _collapsedDuplicates.RemoveWhere(d => deleted.Contains(d));
            IsBusy = false;

            // When the last entry has been deleted, the screen closes.
            if (!_elements.Any())
            {
                TryCloseAsync(true);
            }
        }

        public void Search()
        {
            // An element matches when the search is empty, when its name contains the text in any
            // case, or when its full path equals the text with surrounding quotes trimmed, so
            // "C:\Windows\explorer.exe" in quotes matches that file.
            CollectionView.Filter = o =>
            {
                var element = (ElementBase)o;
                return string.IsNullOrEmpty(SearchString) ||
                       element.Name.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0 ||
                       element.FullName.Equals(SearchString.Trim('"'), StringComparison.OrdinalIgnoreCase);
            };
        }


        protected override void OnCollectionViewChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionViewChanged(sender, e);
            // Counts and delete availability are raised again on every view change.
            NotifyOfPropertyChange(nameof(ItemsCount));
            NotifyOfPropertyChange(nameof(FilteredItemsCount));
            NotifyOfPropertyChange(nameof(CanDeleteElements));
        }

        protected override void OnCollectionViewSourceChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionViewSourceChanged(sender, e);
            SelectCurrentListBoxItem();
        }

        /// <summary>
        /// The Del key does nothing on this screen; deletion happens only through DeleteElements.
        /// </summary>
        protected override void DelKeyDown(List<ElementBase> elements, bool toRecycleBin)
        {
            // ignored
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Closing cancels a collapse or pruning task that is still running.
            if (close)
                _cts?.Cancel();
        }

        protected override void OnLongOperationStarted()
        {
            // ignored
        }

        protected override void OnLongOperationCompleted()
        {
            // ignored
        }

        /// <summary>
        /// The screen refuses to close while a deletion is running.
        /// </summary>
        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken = default) => Task.FromResult(!IsDeletion);

        /// <summary>
        /// Background work runs only when exclusions are pending, or when folder mode is on and no
        /// collapsed set exists yet; otherwise this just refills _elements from the list for the
        /// current mode.
        /// </summary>
        private async void LoadDuplicates()
        {
            if (_removedFromView.Any() || (IsDeleteFoldersIfPossible && !_collapsedDuplicates.Any()))
            {
                // Each run makes a new token source, which OnDeactivateAsync cancels on close.
                _cts = new CancellationTokenSource();
                await Task.Run(() =>
                {
                    IsBusy = true;
                    while (_removedFromView.Count > 0)
                    {
                        if (_cts.IsCancellationRequested) return;

                        var removed = _removedFromView.Dequeue();
                        // Excluding a folder drops every original file under it; excluding a file
                        // drops only that file.
                        if (removed.IsDir)
                        {
                            // Iterating backwards keeps RemoveAt from shifting entries that have
                            // not been checked yet.
                            for (int i = _originalDuplicates.Count - 1; i > -1; i--)
                            {
                                // A prefix match removes every duplicate under the excluded
                                // folder; the comparison ignores case, and the separator keeps
                                // C:\A from swallowing C:\AB.
                                if (_originalDuplicates[i].FullName.StartsWith(removed.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                                {
                                    _originalDuplicates.RemoveAt(i);
                                }
                            }
                        }
                        else
                        {
                            _originalDuplicates.Remove(removed);
                        }

                        // Removing it from the collapsed set as well keeps an excluded folder out
                        // of folder mode.
                        _collapsedDuplicates.Remove(removed);
                    }

                    if (IsDeleteFoldersIfPossible)
                    {
                        // Collapsing starts again from the pruned file list, so it reflects every
                        // exclusion applied so far.
                        _collapsedDuplicates = new HashSet<ElementBase>(_originalDuplicates);
                        CollapseDuplicates(_collapsedDuplicates, _cts.Token);
                    }

                    IsBusy = false;
                }, _cts.Token);
            }

            // This runs after the await, so _elements is rebuilt from whichever list the mode
            // selects once the pruning has finished.
            _elements.Clear();
            _elements.AddRange(IsDeleteFoldersIfPossible ? _collapsedDuplicates : _originalDuplicates);
        }


        /// <summary>
        /// Walks up the tree one level at a time from investigatedDirs. A folder whose children are
        /// all duplicates joins duplicateDirs and replaces its own child folders there, unless its
        /// parent is already in the set. The parents of this level's folders become the next level,
        /// and the loop stops when a level is empty.
        /// </summary>
        private void GetDuplicateDirectories(HashSet<DirectoryElement> investigatedDirs, HashSet<FileElement> duplicateFiles, ref HashSet<DirectoryElement> duplicateDirs)
        {
            while (investigatedDirs.Any())
            {
                var parentSet = new HashSet<DirectoryElement>();
                foreach (var investigatedDir in investigatedDirs)
                {
                    var parentDirectory = investigatedDir.Parent as DirectoryElement;
                    if (!duplicateDirs.Contains(investigatedDir))
                    {
                        if (!IsDirectoryFullDuplicate(investigatedDir, duplicateFiles, duplicateDirs)) continue;

                        if (!duplicateDirs.Contains(parentDirectory))
                        {
                            duplicateDirs.RemoveWhere(d => d.Parent == investigatedDir);
                            duplicateDirs.Add(investigatedDir);
                        }
                    }

                    // Folders that are not full duplicates never reach this line because of the
                    // continue above, so their parents are not examined.
                    if (!(parentDirectory is null)) parentSet.Add(parentDirectory);
                }
                investigatedDirs = parentSet;
            }
        }

        /// <summary>
        /// A folder is a full duplicate when each child is a duplicate file or a folder already
        /// found to be a full duplicate.
        /// </summary>
        private static bool IsDirectoryFullDuplicate(DirectoryElement dir, HashSet<FileElement> duplicateFiles, HashSet<DirectoryElement> duplicateDirs) =>
            dir.ChildElements.All(x => x is FileElement file ? duplicateFiles.Contains(file) : duplicateDirs.Contains(x as DirectoryElement));

        /// <summary>
        /// Counts DirectoryElement ancestors; for example, a file under two nested folders, whose
        /// next ancestor is not a DirectoryElement, returns 2.
        /// </summary>
        private static int MeasureDepth(ElementBase element, int currentDepth = 0)
        {
            while (true)
            {
                if (!(element.Parent is DirectoryElement parentDir)) return currentDepth;
                currentDepth++;
                element = parentDir;
            }
        }

        /// <summary>
        /// Makes repeated passes over unchecked elements, deepest first. When an element's parent
        /// is a full duplicate, all of that parent's children in the set are replaced by the
        /// parent, and the parent is checked in a later pass. An element whose parent is missing or
        /// not a full duplicate is marked checked. The loop ends when the number of checked
        /// elements equals the size of the set.
        /// </summary>
        private static void CollapseDuplicates(HashSet<ElementBase> targetDuplicates, CancellationToken ct)
        {
            var checkedElements = new HashSet<ElementBase>();
            while (checkedElements.Count != targetDuplicates.Count)
            {
                if (ct.IsCancellationRequested) return;
                // ToList takes a snapshot because the loop body edits targetDuplicates; sorting
                // deepest first lets inner folders collapse before their parents are judged.
                foreach (var x in targetDuplicates.Where(x => !checkedElements.Contains(x)).OrderByDescending(x => MeasureDepth(x)).ToList())
                {
                    if (ct.IsCancellationRequested) return;
                    var parentElement = x.Parent;
                    if (parentElement == null || !IsFullDuplicate(parentElement, targetDuplicates))
                    {
                        checkedElements.Add(x);
                    }
                    else
                    {
                        // For example, if files a and b are the only children of folder D,
                        // handling a removes a and b and adds D; handling b later finds D already
                        // present.
                        targetDuplicates.RemoveWhere(d => d.Parent == parentElement);
                        targetDuplicates.Add(parentElement);
                    }
                }
            }
        }

        private static bool IsFullDuplicate(ElementBase targetElement, HashSet<ElementBase> duplicates)
        {
            // An element already in the set counts as a duplicate, and a file that is not in it
            // never does.
            if (duplicates.Contains(targetElement)) return true;
            if (!targetElement.IsDir) return false;

            var dirElement = (DirectoryElement)targetElement;
            // A folder counts when all of its descendants count at every level, and an empty
            // folder counts because All over no children is true.
            var result = dirElement.ChildElements.All(x => IsFullDuplicate(x, duplicates));
            if (result)
            {
                // A folder that fully matches is marked Precise only when every child is Precise,
                // otherwise Possible.
                dirElement.Accuracy = dirElement.ChildElements.All(x => x.Accuracy == DuplicateAccuracy.Precise)
                    ? DuplicateAccuracy.Precise
                    : DuplicateAccuracy.Possible;
            }

            return result;
        }
    }
}
