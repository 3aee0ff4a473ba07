/*
 * Shows the list of skipped files with a reason for each, and lets the user narrow it by free-text
 * path search, a skip-code search command and one checkbox per exclusion reason. On initialize,
 * the raw exclusions are turned into rows on a background thread, each labelled with the
 * description from the SkipCode enum's Display attribute, and the distinct reasons become the
 * checkbox list. Filtering has two stages. Filter installs a predicate that only looks up a path
 * in the collection view's FilterIndex, and CollectionViewExecuteBeforeRefresh rebuilds that index
 * before each refresh by parsing the search text and testing every row. Both count properties are
 * re-raised whenever the collection view changes.
 */
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Framework;
using Dorrimex.Framework.FileSystem;
using Caliburn.Micro;
using Zalrevel.Behaviors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class ExclusionsViewModel : Screen
    {
        private string _searchString;
        private bool _isBusy;
        private string _searchOutputString;
        /// <summary>
        /// Parser for the search box; it keeps the last parsed output string and commands, so the
        /// text is parsed once per refresh and then read for every row.
        /// </summary>
        private readonly SearchSyntax _searchSyntax;
        /// <summary>
        /// Source exclusions, converted to ExclusionItem rows once in OnInitializeAsync.
        /// </summary>
        private readonly IList<Exclusion> _exclusions;
        private bool _isGridlinesVisible = true;
        private GridViewDensity _gridViewDensity = GridViewDensity.Medium;

        public ExclusionsViewModel() {
            // design only
            CollectionView = new ListCollectionViewEx(new BindableCollection<ExclusionItem>() {
                new ExclusionItem(new Exclusion(@"C:\Windows\System32\notepad.exe", SkipCode.FilterByPath))
            });
        }

        public ExclusionsViewModel(IList<Exclusion> exclusions)
        {
            // make search syntax
            _exclusions = exclusions;
            // The same command instance is registered with the parser and used to build the
            // suggestion list, so the suggestions always carry the name the parser recognizes.
            ScSyntaxCommand scSyntaxCommand = new ScSyntaxCommand();
            _searchSyntax = new SearchSyntax(new[]
            {
                // commands MUST be in correct order
                scSyntaxCommand
            });

            // setup exclusions
            ExclusionReasons = new BindableCollection<CheckableExclusionReason>();
            // Builds one suggestion per SkipCode member from the command name, the delimiter and
            // the lowercased member name; AppendSearchSyntaxCommand checks each one against the
            // parser before using it.
            SearchSyntaxCommands = new BindableCollection<string>(Enum.GetNames(typeof(SkipCode))
                .Select(x => $"{scSyntaxCommand.Name}{SearchSyntax.CommandDelimiter}{x.ToLower()}"));

            // setup collection view
            CollectionView = new ListCollectionViewEx(new BindableCollection<ExclusionItem>())
            {
                BeforeRefreshAction = CollectionViewExecuteBeforeRefresh
            };
            // Weak event subscription that keeps ItemsCount and FilteredItemsCount current
            // whenever the view's contents change.
            CollectionChangedEventManager.AddHandler(CollectionView, OnCollectionViewChanged);
        }

        public BindableCollection<string> SearchSyntaxCommands { get; }

        public BindableCollection<CheckableExclusionReason> ExclusionReasons { get; }
        public ListCollectionViewEx CollectionView { get; }

        /// <summary>
        /// Count of all loaded rows, ignoring any filter; null when there is no collection view.
        /// </summary>
        public int? ItemsCount => ((IList)CollectionView?.SourceCollection)?.Count;

        /// <summary>
        /// Count of rows left after the current filter.
        /// </summary>
        public int? FilteredItemsCount => CollectionView?.Count;


        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (value == _isBusy)
                {
                    return;
                }
                _isBusy = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanClearFilters
        {
            get
            {
                // either search string or reason checked
                if (string.IsNullOrEmpty(SearchString))
                {
                    // With empty search text, filters are active only if at least one reason is
                    // unchecked; any non-empty text counts as an active filter.
                    return ExclusionReasons.Any(x => !x.IsChecked);
                }
                return true;
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (value == _searchString)
                {
                    return;
                }
                _searchString = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(CanClearFilters));

                // Clearing the text also clears the parsed-output display. Non-empty text is
                // parsed only when the index is rebuilt, not on each keystroke.
                if (string.IsNullOrEmpty(value))
                {
                    SearchOutputString = string.Empty;
                }
            }
        }


        public string SearchOutputString
        {
            get => _searchOutputString;
            private set
            {
                if (value == _searchOutputString)
                {
                    return;
                }
                _searchOutputString = value;
                NotifyOfPropertyChange();
            }
        }


        public GridViewDensity GridViewDensity
        {
            get => _gridViewDensity;
            set
            {
                if (value == _gridViewDensity)
                {
                    return;
                }
                _gridViewDensity = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsGridlinesVisible
        {
            get => _isGridlinesVisible;
            set
            {
                if (value == _isGridlinesVisible)
                {
                    return;
                }
                _isGridlinesVisible = value;
                NotifyOfPropertyChange();
            }
        }

        public void AppendSearchSyntaxCommand(string searchSyntaxCommand)
        {
            // Ignores text the parser does not recognize as a command.
            if (!_searchSyntax.IsValidCommand(searchSyntaxCommand))
            {
                return;
            }
            // Adds a space before the command when text already exists, so free text and commands
            // can be combined: "foo" plus a command gives "foo <command>".
            if (string.IsNullOrEmpty(SearchString)) {
                SearchString = searchSyntaxCommand;
            } else {
                SearchString += " " + searchSyntaxCommand;
            }
        }

        public void Search()
        {
            // Searching is explicit; setting SearchString alone never refilters.
            Filter();
        }

        public void ClearFilters()
        {
            // Deferring the refresh batches the changes. Each reason switched to checked raises
            // OnExclusionReasonPropertyChanged, which calls Filter, but the view refreshes only
            // once, when the block is disposed.
            using (CollectionView.DeferRefresh())
            {
                SearchString = string.Empty;
                ExclusionReasons.Apply(x => x.IsChecked = true);
            }
        }


        public void CopyAsName(ExclusionItem item)
        {
            // Copies only the file name, so C:\Windows\System32\notepad.exe gives notepad.exe.
            string text = Path.GetFileName(item.FilePath);
            AppHelper.CopyTextToClipboard(text);
        }

        public void CopyAsPath(ExclusionItem item)
        {
            // Wraps the path in double quotes so that a path containing spaces pastes as one
            // argument.
            string text = $"\"{item.FilePath}\"";
            AppHelper.CopyTextToClipboard(text);
        }

        public void ShowProperties(ExclusionItem item)
        {
            FileSystemHelper.ShowFileProperties(item.FilePath);
        }


        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Both collections are filled inside Task.Run and read only after the await, so the UI
            // thread never touches them while they are being filled.
            List<ExclusionItem> exclusionItems = new List<ExclusionItem>();
            HashSet<int> uniqueExclusionReasons = new HashSet<int>();

            // convert to exclusion item
            IsBusy = true;
            await Task.Run(() =>
            {
                // Built once per load. Every exclusion's SkipCode must be a declared enum member,
                // or the dictionary lookup throws KeyNotFoundException.
                Dictionary<SkipCode, string> skipCodeDescriptions = GetSkipCodeDescriptions();
                foreach (Exclusion exclusion in _exclusions)
                {
                    ExclusionItem exclusionItem = new ExclusionItem(exclusion)
                    {
                        Message = skipCodeDescriptions[exclusion.SkipCode]
                    };
                    exclusionItems.Add(exclusionItem);

                    // get unique
                    uniqueExclusionReasons.Add(exclusionItem.Reason.Id);
                }
            });

            // init exclusion reasons
            ExclusionReasons.AddRange(uniqueExclusionReasons
                .Select(x => new CheckableExclusionReason(Enumeration.FromValue<ExclusionReason>(x), true)));
            // Handlers are attached only after every reason has been added as checked, so building
            // the list does not start any filtering.
            ExclusionReasons.Apply(x => x.PropertyChanged += OnExclusionReasonPropertyChanged);

            // load items
            if (CollectionView.SourceCollection is BindableCollection<ExclusionItem> sourceCollection)
            {
                // Adding to the view's source collection updates the view and, through
                // OnCollectionViewChanged, raises both count notifications.
                sourceCollection.AddRange(exclusionItems);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Runs before each view refresh and receives the view's cancellation token and its
        /// FilterIndex set. It fills the set with the paths of rows that pass every filter, and the
        /// predicate installed by Filter then only looks those paths up.
        /// </summary>
        private void CollectionViewExecuteBeforeRefresh(CancellationToken ct, HashSet<string> filterIndex)
        {
            // refresh filter index

            // if filter is null, then filter is just cleared out
            if (CollectionView?.Filter == null)
            {
                // A null filter shows every row, so no index needs to be built.
                return;
            }

            // Cleared first so that paths from an earlier search do not carry over.
            filterIndex.Clear();

            // get filters
            HashSet<int> filterReasons = ExclusionReasons
                .Where(x => x.IsChecked)
                .Select(x => x.Reason.Id)
                .ToHashSet();
            if (!filterReasons.Any())
            {
                // With no reason checked, the index stays empty, so the predicate hides every row.
                return;
            }

            // parse search string into output string, expensive so do it once
            _searchSyntax.Parse(SearchString);
            // Publishes the parsed free text so the view can show what is actually being searched
            // for.
            SearchOutputString = _searchSyntax.OutputString;

            // get command
            ScSyntaxCommand scSyntaxCommand = null;
            // Only the first skip-code command in the parsed search is used; without one, the
            // skip-code test passes every row.
            if (_searchSyntax.Commands.FirstOrDefault(x => x is ScSyntaxCommand) is ScSyntaxCommand searchSyntaxCommand)
            {
                scSyntaxCommand = searchSyntaxCommand;
            }

            IEnumerable<ExclusionItem> items = CollectionView.SourceCollection.OfType<ExclusionItem>();
            // A row must pass all three tests: its reason is checked, its path contains the free
            // text ignoring case, and its SkipCode name starts with the command value ignoring
            // case, so a value of "filter" matches FilterByPath.
            foreach (ExclusionItem item in items)
            {
                // if indicted by viewmodel
                ct.ThrowIfCancellationRequested();

                // indexable properties

                bool passFilterReason = filterReasons.Contains(item.Reason.Id);

                // if empty, it passes every item
                bool passFilterSearchString = string.IsNullOrEmpty(_searchSyntax.OutputString) ||
                                              item.FilePath.IndexOf(_searchSyntax.OutputString,
                                                  StringComparison.OrdinalIgnoreCase) >= 0;

                // if empty, it passes every item
                bool passFilterSc = scSyntaxCommand == null ||
                                    item.SkipCode.ToString().StartsWith(scSyntaxCommand.Value,
                                        StringComparison.OrdinalIgnoreCase);

                // unique all pass
                if (passFilterReason && passFilterSearchString && passFilterSc)
                {
                    // Rows are keyed by FilePath, so two rows with the same path share one entry
                    // and pass or fail together.
                    filterIndex.Add(item.FilePath);
                }
            }
        }

        private void OnCollectionViewChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            NotifyOfPropertyChange(nameof(ItemsCount));
            NotifyOfPropertyChange(nameof(FilteredItemsCount));
        }

        private void OnExclusionReasonPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(CheckableExclusionReason.IsChecked))
            {
                // Checkbox changes refilter at once, unlike the search text, which waits for
                // Search.
                Filter();
                NotifyOfPropertyChange(nameof(CanClearFilters));
            }
        }

        /// <summary>
        /// Installs or removes the predicate. Assigning Filter makes the view refresh, which first
        /// runs CollectionViewExecuteBeforeRefresh to rebuild FilterIndex, so the predicate itself
        /// is only a cheap set lookup.
        /// </summary>
        private void Filter()
        {
            // no need to filter when the search is empty and every reason is checked
            CollectionView.Filter = string.IsNullOrEmpty(SearchString) &&
                                    ExclusionReasons.All(x => x.IsChecked)
                ? (Predicate<object>)null
                : item => CollectionView.FilterIndex.Contains(((ExclusionItem) item).FilePath);
        }

        /// <summary>
        /// Maps each SkipCode member to the description from its DisplayAttribute, or to an empty
        /// string when it has none, by reflecting over the enum's fields.
        /// </summary>
        private static Dictionary<SkipCode, string> GetSkipCodeDescriptions() {

            Dictionary<SkipCode, string> dict = new Dictionary<SkipCode, string>();

            // Asking for static fields leaves out the enum's instance value field; IsLiteral then
            // keeps only the declared constants.
            FieldInfo[] fieldInfos = typeof(SkipCode).GetFields(BindingFlags.Static | BindingFlags.Public);
            foreach (FieldInfo fieldInfo in fieldInfos.Where(x => x.IsLiteral))
            {
                SkipCode value = (SkipCode)fieldInfo.GetValue(null);
                string description = fieldInfo.GetCustomAttributes(typeof(DisplayAttribute), false)
                    .OfType<DisplayAttribute>()
                    .FirstOrDefault()?.GetDescription() ?? string.Empty;
                // Dictionary.Add throws on a duplicate key, so two members that share one numeric
                // value would throw here.
                dict.Add(value, description);
            }

            return dict;
        }

        // class to have an observable property inside main collection (to enable group)
        public class CheckableExclusionReason : PropertyChangedBase
        {
            /// <summary>
            /// Checkbox state. Changes raise PropertyChanged, which the owning view model listens
            /// to in order to refilter.
            /// </summary>
            private bool _isChecked;

            public CheckableExclusionReason(ExclusionReason reason, bool isChecked)
            {
                Reason = reason;
                // Set through the property, but no handler is attached yet during construction, so
                // this starts no refilter.
                IsChecked = isChecked;
            }

            public ExclusionReason Reason { get; }

            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    if (value == _isChecked)
                    {
                        return;
                    }
                    _isChecked = value;
                    NotifyOfPropertyChange();
                }
            }
        }
    }

    /// <summary>
    /// Read-only row for one exclusion. Reason is derived from SkipCode at construction, and
    /// Message is filled in later with the skip code's description.
    /// </summary>
    internal class ExclusionItem
    {
        public ExclusionItem(Exclusion exclusion)
        {
            FilePath = exclusion.FullName;
            SkipCode = exclusion.SkipCode;
            Reason = ExclusionReason.FromSkipCode(SkipCode);
        }

        public string FilePath { get; }
        public ExclusionReason Reason { get; }
        public SkipCode SkipCode { get; }
        public string Message { get; set; }
    }
}
