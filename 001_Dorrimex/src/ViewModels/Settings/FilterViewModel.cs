/*
 * Edits the filter groups that the filter service holds. A default view over the service's UI
 * collection tracks the current group, and each group's filters are shown through that
 * collection's own default view, which can be text-filtered. Add, remove, rename, copy and restore
 * actions go through the service and set a dirty flag. The service is asked to save only when the
 * screen deactivates with that flag set. New and changed group names come from one naming dialog
 * that rejects blank names and any name a group already has, ignoring case. Typed patterns are
 * parsed into regex, wildcard-name or extension-contains filters and added to the current group.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Dorrimex.Core.Filters;
using Dorrimex.Framework.Conditions;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class FilterViewModel : Screen
    {
        public FilterViewModel()
        {
            // With no services set, this instance only shows the static default groups.
            FilterGroupsView = CollectionViewSource.GetDefaultView(FilterGroup.DefaultGroups);
        }

        public FilterViewModel(IWindowManager windowManager, IFilterService filterService)
        {
            _windowManager = windowManager;
            _filterService = filterService;
            FilterGroupsView = CollectionViewSource.GetDefaultView(_filterService.DefaultUiCollection);
            // When the selection moves to another group, that group's filter view is cleared.
            // Default views are shared, so a search typed earlier for that group would otherwise
            // still hide entries when the user returns to it.
            FilterGroupsView.CurrentChanged += (sender, args) =>
            {
                var group = GetCurrentFilterGroup();
                if (group != null)
                {
                    CollectionViewSource.GetDefaultView(group.Filters).Filter = null;
                }
            };
        }

        public ICollectionView FilterGroupsView { get; }

        public string ManualFilters
        {
            get => _manualFilters;
            set
            {
                if (value == _manualFilters) return;

                _manualFilters = value;

                NotifyOfPropertyChange(nameof(ManualFilters));
            }
        }

        public void RemoveItem(object item, string source)
        {
            switch (source)
            {
                case "Groups":
                    // A non-matching item becomes null through the as cast and is passed on in a
                    // one-element array.
                    RemoveFilterGroup(new[] { item as FilterGroupContainer });
                    break;

                case "Filters":
                    RemoveFilters(new[] { item as FilterElementContainer });
                    break;
            }
        }

        public void PreviewKeyDown(KeyEventArgs e, IList selectedItems, string source)
        {
            if (e.Key != Key.Delete) return;

            // The Delete key removes filters only. A "Groups" source falls through the switch and
            // nothing is removed.
            var selected = selectedItems.OfType<FilterElementContainer>().ToArray();

            switch (source)
            {
                case "Filters":
                    RemoveFilters(selected);
                    break;
            }
        }

        public void AddFilterGroup()
        {
            DoNamingAction(GetGroupCopyName(Resources.Settings_Filters_NewGroupName, null),
                Resources.Settings_Filters_AddGroup,
                dialog =>
                {
                    var newFilterGroup = new FilterGroup { Name = dialog.TextBoxContent };
                    _filterService.ChangeGroups(true, newFilterGroup);
                    _hasAnyFiltersChanges = true;
                });
        }

        public void AddFilters()
        {
            // Null when no group is current; the service receives that null as is.
            var selectedGroup = GetCurrentFilterGroup()?.Group;

            // The separator is comma plus space, so "*.tmp, *.log" gives two patterns while
            // "*.tmp,*.log" stays a single pattern. RemoveEmptyEntries drops the gap that doubled
            // separators leave.
            var manualFilters = ManualFilters.Split(new[] { ", " },
                StringSplitOptions.RemoveEmptyEntries);

            // Patterns are trimmed and distinct before parsing, so a repeat within one input is
            // sent once; an entry that trims to empty is skipped, as ParseFilter throws on it.
            var parsedNewFilters = manualFilters.Select(rf => rf.Trim()).Where(rf => rf.Length != 0).Distinct().Select(ParseFilter);

            // The query is lazy, so each pattern is parsed here, just before its filter is sent to
            // the service.
            foreach (var filter in parsedNewFilters)
            {
                _filterService.ChangeFilters(true, selectedGroup, filter);
            }

            ManualFilters = string.Empty;
            // The dirty flag is set even if no pattern was parsed.
            _hasAnyFiltersChanges = true;
        }

        public void RemoveFilterGroup(IEnumerable<FilterGroupContainer> groupContainers)
        {
            groupContainers.Apply(gc =>
            {
                // One service call per container, each removing that container's group.
                _filterService.ChangeGroups(false, gc.Group);
            });

            _hasAnyFiltersChanges = true;
        }

        private void RemoveFilters(FilterElementContainer[] filterContainers)
        {
            filterContainers.Apply(fc =>
            {
                // Each filter is removed from the group its container belongs to, not from the
                // current group.
                _filterService.ChangeFilters(false, fc.Group.Group, fc.Filter);
            });

            _hasAnyFiltersChanges = true;
        }

        /// <summary>
        /// The regex test comes first, so "^a*$" becomes a regex rather than a wildcard.
        /// "^.*\.tmp$" gives a regex name filter, "data?.*" a wildcard name filter, and "tmp" an
        /// extension filter that matches by containing the text.
        /// </summary>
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

        public void Filter(string text)
        {
            FilterGroupContainer selectedGroup = GetCurrentFilterGroup();
            // With no current group there is no filter view to change.
            if (selectedGroup == null) return;

            ICollectionView view = CollectionViewSource.GetDefaultView(selectedGroup.Filters);

            if (string.IsNullOrEmpty(text))
            {
                view.Filter = null;
            }
            else
            {
                view.Filter =
                    o =>
                    {
                        var filterContainer = (FilterElementContainer)o;
                        // An entry stays visible when its condition's expression contains the
                        // text, ignoring case. For example, "TMP" keeps "*.tmp".
                        return filterContainer != null && !(filterContainer.Filter.Condition.Expression
                            .IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0);
                    };
            }
        }

        public void CreateFilterGroupBasedOn(FilterGroupContainer fgc)
        {
            DoNamingAction(
                GetGroupCopyName(fgc.DisplayName, Resources.Settings_Filters_CopyTag),
                Resources.Settings_Filters_CreateGroup, dialog =>
                {
                    var newGroup = new FilterGroup { Name = dialog.TextBoxContent };
                    // The new group starts with the filters of the source group.
                    newGroup.Filters.AddRange(fgc.Group.Filters);
                    _filterService.ChangeGroups(true, newGroup); // the group we just added
                    // Looks up the container the service created for the new group and makes it
                    // current. This also clears that group's text filter through the
                    // CurrentChanged handler.
                    FilterGroupsView.MoveCurrentTo(_filterService.DefaultUiCollection
                        .First(g => g.Group.Equals(newGroup)));
                    _hasAnyFiltersChanges = true;
                });
        }

        public void RenameFilterGroup(FilterGroupContainer fgc)
        {
            // The dialog is prefilled with the current name, and the validator counts that group
            // as well. Keeping the name, or only changing its case (for example "Images" to
            // "images"), is rejected as already existing.
            DoNamingAction(fgc.Group.Name, Resources.Rename, dialog =>
            {
                // The service sets the stored name and the displayed name in every UI collection,
                // keeping the list labels in step without a reload.
                _filterService.RenameGroup(fgc.Group, dialog.TextBoxContent);
                _hasAnyFiltersChanges = true;
            });
        }

        public void RestoreDefaultsGroup(FilterGroupContainer fgc)
        {
            // Groups that report no restorable defaults are left untouched and stay clean.
            if (!fgc.CanRestoreDefaults)
                return;

            _filterService.ResetDefaults(fgc.Group);
            _hasAnyFiltersChanges = true;
        }

        public void RestoreAllDefaultGroups()
        {
            var dialogViewModel = new DialogViewModel
            {
                CheckBoxContent = Resources.Settings_Filters_KeepCustomGroups,
                IsCheckBoxChecked = true,
                ShowCheckBox = true,
                Title = Resources.Settings_Filters_RestoreFilters_Title,
                Text = Resources.Settings_Filters_RestoreFilters_Desc,
                SubmitButtonName = Resources.Settings_Filters_RestoreFilters_Restore,
                DiscardButtonName = Resources.Cancel
            };

            var dialogResult = _windowManager.ShowDialog(dialogViewModel);
            if (dialogResult == true)
            {
                // The checkbox state, checked by default, is passed to the service.
                _filterService.ResetDefaults(dialogViewModel.IsCheckBoxChecked);
                _hasAnyFiltersChanges = true;
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            // Saves at most once per deactivation. Clearing the flag stops a later deactivation
            // with no edits from saving again.
            if (_hasAnyFiltersChanges)
            {
                _filterService.SaveFilters();
                _hasAnyFiltersChanges = false;
            }
        }

        private void DoNamingAction(string text, string actionName, Action<DialogViewModel> action)
        {
            var vm = new DialogViewModel
            {
                Text = Resources.Settings_Filters_GroupName,
                TextBoxWatermark = Resources.Settings_Filters_EnterGroupName,
                TextBoxContent = text,
                SubmitButtonName = actionName,
                DiscardButtonName = Resources.Cancel,
                ShowTextBox = true,
            };

            // The validator reads the box text on each call. Blank or whitespace-only text is
            // required to change, and otherwise the text is matched against every group name in
            // the service, ignoring case.
            vm.TextBoxContentValidator = () =>
            {
                if (string.IsNullOrWhiteSpace(vm.TextBoxContent))
                    return new ValidationResult(Resources.Settings_Filters_GroupNameRequired);

                bool exists = _filterService.Groups.Any(x => string.Equals(vm.TextBoxContent, x.Name, StringComparison.OrdinalIgnoreCase));
                return exists
                    ? new ValidationResult(Resources.Settings_Filters_GroupAlreadyExists)
                    : ValidationResult.Success;
            };

            bool? dialogResult = _windowManager.ShowDialog(vm);
            // The action runs only on an explicit true; cancel or close does nothing.
            if (dialogResult != true) return;

            action(vm);
        }

        private string GetGroupCopyName(string originalName, string copyTag)
        {
            // Counts displayed names that start with the base name, case-sensitively. With no copy
            // tag: no match gives "N", and two matches give "N (3)". With a copy tag the source
            // group itself is counted: one match gives "Images - " plus the tag, and two give the
            // same with " (2)" added.
            var groupCopyCount = _filterService.DefaultUiCollection.Count(gn => gn.DisplayName.StartsWith(originalName));

            if (!string.IsNullOrEmpty(copyTag))
            {
                return originalName + " - " + Resources.Settings_Filters_CopyTag +
                       (groupCopyCount <= 1 ? string.Empty : $" ({groupCopyCount})");
            }

            return originalName + (groupCopyCount <= 0 ? string.Empty : $" ({groupCopyCount + 1})");
        }

        private FilterGroupContainer GetCurrentFilterGroup()
        {
            // Null when nothing is current or the current item isn't a group container.
            return FilterGroupsView.CurrentItem as FilterGroupContainer;
        }

        private readonly IWindowManager _windowManager;
        private readonly IFilterService _filterService;
        private string _manualFilters;
        /// <summary>
        /// Set by every edit and cleared after the save in OnDeactivateAsync.
        /// </summary>
        private bool _hasAnyFiltersChanges;
    }
}
