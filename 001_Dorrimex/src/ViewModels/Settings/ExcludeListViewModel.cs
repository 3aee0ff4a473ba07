/*
 * Edits the file and folder exclusion lists that the file type manager holds. Each list is shown
 * through its default collection view, which can be text-filtered. A source string picks which
 * list a call targets. Entries come from comma-separated text boxes. They are removed by item, by
 * the Delete key, or all at once by a restore-defaults dialog. The lists are changed in place on
 * the manager. The settings service receives them only when the screen deactivates: each
 * serialized list is compared with the stored string and written only if it differs.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Dorrimex.Core.FileTypes;
using Dorrimex.Core.Filters;
using Dorrimex.Framework.Conditions;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class ExcludeListViewModel : Screen
    {
        public ExcludeListViewModel()
        {
        }

        public ExcludeListViewModel(
            ISettingsService settings,
            IFileTypeManager fileTypeManager,
            IWindowManager windowManager)
        {
            _settings = settings;
            _fileTypeManager = fileTypeManager;
            _windowManager = windowManager;

            // GetDefaultView returns the view WPF shares for this collection, so a Filter set on
            // it applies to every binding that uses that default view.
            ExcludedFilesView = CollectionViewSource.GetDefaultView(_fileTypeManager.ExcludedFiles);
            ExcludedFoldersView = CollectionViewSource.GetDefaultView(_fileTypeManager.ExcludedFolders);
        }

        public ICollectionView ExcludedFilesView { get; }

        public ICollectionView ExcludedFoldersView { get; }

        public string ManualExcludedFiles
        {
            get => _manualExcludedFiles;
            set
            {
                if (value == _manualExcludedFiles) return;

                _manualExcludedFiles = value;

                NotifyOfPropertyChange(nameof(ManualExcludedFiles));
            }
        }

        public string ManualExcludedFolders
        {
            get => _manualExcludedFolders;
            set
            {
                if (value == _manualExcludedFolders) return;

                _manualExcludedFolders = value;

                NotifyOfPropertyChange(nameof(ManualExcludedFolders));
            }
        }

        public void AddExcludedFolders()
        {
            // Entries are split on bare commas. For example, " Temp ,CACHE" becomes "temp" and
            // "cache" after trimming and lowercasing. An entry that trims to empty is stored as an
            // empty string, once.
            string[] folders = ManualExcludedFolders.Split(',');

            // Notifications are switched off for the batch, and Refresh afterwards sends the view
            // one reset instead of one event per added folder.
            _fileTypeManager.ExcludedFolders.IsNotifying = false;

            foreach (string f in folders)
            {
                string folder = f.Trim().ToLowerInvariant();

                // Stored entries are lowercased, but the check ignores case, so older mixed-case
                // entries also count as duplicates. A repeat within one input is added once,
                // because each Add is visible to the next Contains.
                if (!_fileTypeManager.ExcludedFolders.Contains(folder, StringComparer.OrdinalIgnoreCase))
                {
                    _fileTypeManager.ExcludedFolders.Add(folder);
                }
            }

            _fileTypeManager.ExcludedFolders.IsNotifying = true;
            _fileTypeManager.ExcludedFolders.Refresh();

            // Clearing the box raises a notification, so the view empties its text.
            ManualExcludedFolders = string.Empty;
        }

        public void AddExcludedFiles()
        {
            string[] files = ManualExcludedFiles.Split(',');

            // Same batching as AddExcludedFolders: no per-item events until the Refresh below.
            _fileTypeManager.ExcludedFiles.IsNotifying = false;

            foreach (string fi in files)
            {
                string file = fi.Trim().ToLowerInvariant();

                // Ignoring case here catches both stored duplicates and repeats within the same
                // input.
                if (!_fileTypeManager.ExcludedFiles.Contains(file, StringComparer.OrdinalIgnoreCase))
                {
                    _fileTypeManager.ExcludedFiles.Add(file);
                }
            }

            _fileTypeManager.ExcludedFiles.IsNotifying = true;
            _fileTypeManager.ExcludedFiles.Refresh();

            ManualExcludedFiles = string.Empty;
        }

        public void RemoveExcludedFolder(string item)
        {
            RemoveExcludedFolders(new[] { item });
        }

        public void RemoveExcludedFile(string item)
        {
            RemoveExcludedFiles(new[] { item });
        }

        /// <summary>
        /// The source must be exactly "ExcludedFiles" or "ExcludedFolders"; any other value does
        /// nothing. A non-string item becomes null through the as cast.
        /// </summary>
        public void RemoveItem(object item, string source)
        {
            switch (source)
            {
                case "ExcludedFiles":
                    RemoveExcludedFiles(new[] { item as string });
                    break;

                case "ExcludedFolders":
                    RemoveExcludedFolders(new[] { item as string });
                    break;
            }
        }

        public void PreviewKeyDown(KeyEventArgs e, IList selectedItems, string source)
        {
            if (e.Key != Key.Delete) return;

            // Non-string selections are dropped, and the selection is copied into an array before
            // anything is removed from the list.
            var items = selectedItems.OfType<string>().ToArray();

            switch (source)
            {
                case "ExcludedFiles":
                    RemoveExcludedFiles(items);
                    break;

                case "ExcludedFolders":
                    RemoveExcludedFolders(items);
                    break;
            }
        }

        private FilterElement ParseFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                throw new ArgumentNullException(nameof(filter));
            }

            // treat starting with ^ and ending with $ as a regular expression
            if (filter[0] == '^' && filter[filter.Length - 1] == '$')
            {
                return new NameFilter(new StringCondition(StringConditionType.Regex, filter));
            }

            // check for name filter
            if (filter.IndexOfAny(new[] { '*', '?' }) >= 0)
            {
                return new NameFilter(new StringCondition(StringConditionType.Wildcard, filter));
            }

            // it's an extension filter
            return new ExtensionFilter(new StringCondition(StringConditionType.Contains, filter));
        }

        /// <summary>
        /// Shows only the entries of the named list that hold the text, ignoring case; empty text
        /// shows them all.
        /// </summary>
        public void Filter(string text, string source)
        {
            // An unknown source leaves both views unchanged.
            switch (source)
            {
                case "ExcludedFiles":
                    ExcludedFilesView.Filter = GetTextFilter(text);
                    break;

                case "ExcludedFolders":
                    ExcludedFoldersView.Filter = GetTextFilter(text);
                    break;
            }
        }

        private static Predicate<object> GetTextFilter(string text)
        {
            // A null predicate clears the view's filter, so every entry shows again.
            if (string.IsNullOrEmpty(text))
                return null;

            // Non-string items are hidden. For example, text "OG" keeps "log" and "blog" but hides
            // "tmp".
            return o => o is string s && s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void RestoreDefaultExcludeListSettings()
        {
            DialogViewModel dialogViewModel = new DialogViewModel
            {
                Title = Resources.Settings_ExcludeList_Restore_Title,
                Text = Resources.Settings_ExcludeList_Restore_Desc,
                SubmitButtonName = Resources.Settings_ExcludeList_Restore_Restore,
                DiscardButtonName = Resources.Cancel
            };

            // Only an explicit true resets the lists; false or null (dialog closed) keeps them as
            // they are.
            bool? dialogResult = _windowManager.ShowDialog(dialogViewModel);
            if (dialogResult == true)
            {
                _fileTypeManager.ResetExclusionsToDefaults();
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // The base deactivation runs first, then the lists are persisted.
            await base.OnDeactivateAsync(close, cancellationToken);

            // Each list is serialized and written only when the text differs, so an unchanged list
            // leaves the stored setting alone.
            string colExcludedFiles = _fileTypeManager.GetExcludedFilesSettingsString();
            if (!string.Equals(colExcludedFiles, _settings.ColExcludedFiles))
            {
                _settings.ColExcludedFiles = colExcludedFiles;
            }

            string colExcludedFolders = _fileTypeManager.GetExcludedFoldersSettingsString();
            if (!string.Equals(colExcludedFolders, _settings.ColExcludedFolders))
            {
                _settings.ColExcludedFolders = colExcludedFolders;
            }

            // The user file types string is saved with the same compare-then-write rule, though no
            // member here edits that list directly.
            string colUserFileTypes = _fileTypeManager.GetUserFileTypesSettingsString();
            if (!string.Equals(colUserFileTypes, _settings.ColUserFileTypes))
            {
                _settings.ColUserFileTypes = colUserFileTypes;
            }
        }

        private void RemoveExcludedFiles(string[] items)
        {
            // Removal goes straight to the manager's collection, so the view updates from it.
            _fileTypeManager.ExcludedFiles.RemoveRange(items);
        }

        private void RemoveExcludedFolders(string[] items)
        {
            _fileTypeManager.ExcludedFolders.RemoveRange(items);
        }

        private readonly IFileTypeManager _fileTypeManager;
        private readonly IWindowManager _windowManager;
        private readonly ISettingsService _settings;
        /// <summary>
        /// Backing fields for the two input boxes. They stay null until the view first sets them.
        /// </summary>
        private string _manualExcludedFiles;
        private string _manualExcludedFolders;
    }
}
