/*
 * Keeps one master list of filter groups and mirrors every change into each UI collection it has
 * handed out, so all views stay in step. The constructor loads saved groups and per-group states
 * from persistent storage, merges them with freshly built default groups, and creates the default
 * UI collection. Each changing method first updates the master group or list and then walks every
 * tracked collection to add, remove or update the matching container. Saving compares each default
 * group with a fresh default to record a state, and loading reads those states back to decide
 * which defaults to rebuild and which saved copies to keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrimex.Core.Filters;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using JetBrains.Annotations;

namespace Dorrimex.Services.Implementations
{
  internal class FilterService : IFilterService
  {
    #region Public Constructors

    public FilterService([NotNull] IPersistentService persistentService,
      [NotNull] INotificationService notificationService)
    {
      // The services are assigned first because LoadFilters, called below, reads through
      // _persistentService and may warn through _notificationService.
      _persistentService = persistentService;
      _notificationService = notificationService;
      _consumerCollections = new List<FilterCollection>();
      _originGroups = new List<FilterGroup>(LoadFilters(out var states));
      _groupStates = states.ToDictionary(s => s.GroupId, s => s);
      // Groups is the same list object as _originGroups, so later additions and removals on the
      // master list show through Groups without reassigning it.
      Groups = _originGroups;
      // DefaultUiCollection is registered in _consumerCollections like any other collection from
      // MakeUiCollection, so it receives every later change.
      DefaultUiCollection = MakeUiCollection();
    }

    #endregion

    #region Implementation of IFilterService

    /// <inheritdoc />
    public IReadOnlyCollection<FilterGroup> Groups { get; }

    /// <inheritdoc />
    public FilterCollection DefaultUiCollection { get; }

    /// <inheritdoc />
    public FilterCollection MakeUiCollection()
    {
      // Each collection gets its own new containers, so containers are not shared between
      // consumers; only the underlying FilterGroup objects are.
      var coll = new FilterCollection(Groups.Select(g => new FilterGroupContainer(g)).ToList());

      // Registering the collection is what lets ChangeGroups, ChangeFilters, RenameGroup and
      // ResetDefaults push changes into it; collections are never taken out of this list.
      _consumerCollections.Add(coll);
      return coll;
    }

    /// <inheritdoc />
    public void ChangeGroups(bool addOrRemove, [NotNull] FilterGroup group)
    {
      // addOrRemove true means add and false means remove; adding a group already present or
      // removing one that is absent throws before anything changes.
      if (addOrRemove && _originGroups.Contains(group))
        throw new ArgumentException("Specific group has already exist in origin collection.");

      if (!addOrRemove && !_originGroups.Contains(group))
        throw new ArgumentException("Specific filter group isn't in origin collection.");

      if (addOrRemove)
      {
        _originGroups.Add(group);
        // New containers go at the end of each consumer collection, matching the group's place at
        // the end of the master list.
        _consumerCollections.Apply(c => c.Add(new FilterGroupContainer(group)));
      }
      else
      {
        _originGroups.Remove(group);
        foreach (var coll in _consumerCollections)
        {
          // The container is found by reference to its group; a collection with no container for
          // it is skipped.
          var container = coll.FirstOrDefault(g => g.Group == group);
          if (container is not null)
            coll.Remove(container);
        }
      }
    }

    /// <inheritdoc />
    public void ChangeFilters(bool addOrRemove, [NotNull] FilterGroup group, FilterElement filter)
    {
      // The group must be in the master list, but the filter itself is not checked.
      if (!_originGroups.Contains(group))
        throw new ArgumentException("Specific filter group isn't in origin collection.");

      // Adding a filter the group already has, or removing one it lacks, changes nothing, so the
      // consumer containers are left as they are too.
      if (addOrRemove == group.Filters.Contains(filter))
        return;

      if (addOrRemove)
        group.Filters.Add(filter);
      else
        group.Filters.Remove(filter);

      foreach (var coll in _consumerCollections)
      {
        var container = coll.FirstOrDefault(g => g.Group == group);
        if (container is null)
          continue;

        if (addOrRemove)
        {
          container.Filters.Add(new FilterElementContainer(filter, container));
        }
        else
        {
          var fContainer = container.Filters.FirstOrDefault(f => f.Filter == filter);
          if (fContainer is not null)
            container.Filters.Remove(fContainer);
        }
      }
    }

    /// <inheritdoc />
    public void RenameGroup([NotNull] FilterGroup group, string name)
    {
      // The group object is renamed and then each matching container's display name is set too,
      // since containers hold their own display name.
      group.Name = name;

      foreach (var coll in _consumerCollections)
      {
        var container = coll.FirstOrDefault(g => g.Group == group);
        if (container is not null)
          container.DisplayName = name;
      }
    }

    /// <inheritdoc />
    public void ResetDefaults(bool keepCustoms)
    {
      // With keepCustoms, fresh defaults come first and every non-default group from the current
      // list follows, with Union dropping duplicates by the groups' equality; without it only
      // fresh defaults remain.
      var groups = keepCustoms
        ? FilterGroup.NewDefaultGroups()
          .Union(_originGroups.Where(og => !FilterGroup.IsDefaultGroup(og, out _)))
          .ToList()
        : FilterGroup.NewDefaultGroups();

      _originGroups.Clear();
      // Clearing the states forgets every Renamed, Changed or Removed mark; the next SaveFilters
      // works them out again from the new list.
      _groupStates.Clear();
      _originGroups.AddRange(groups);

      // Every consumer collection is emptied and rebuilt from the new list, so containers built
      // earlier are discarded.
      _consumerCollections.Apply(fc =>
      {
        fc.Clear();
        fc.AddRange(_originGroups.Select(g => new FilterGroupContainer(g)));
      });
    }

    /// <inheritdoc />
    public void ResetDefaults(FilterGroup filterGroup)
    {
      // A group not in the master list is ignored, and so is one whose id has no fresh default,
      // such as a custom group.
      var targetIndex = _originGroups.IndexOf(filterGroup);

      if (targetIndex < 0)
        return;

      if (!FilterGroup.NewDefaultGroups().ToDictionary(g => g.Id, g => g).TryGetValue(filterGroup.Id, out var origin))
        return;

      _originGroups[targetIndex] = origin;

      // The container at the same index in each consumer collection is replaced, following the
      // master list's order.
      _consumerCollections.Apply(fc => fc[targetIndex] = new FilterGroupContainer(origin));
    }

    /// <inheritdoc />
    public void SaveFilters()
    {
      // handledIds gathers the ids of defaults still present so that the Removed pass below can
      // find defaults that were deleted.
      var handledIds = new HashSet<string>();
      var groupsToSave = new List<FilterGroup>();

      foreach (var group in Groups)
      {
        // A default group equal to its fresh default loses any stored state and is not saved, so
        // loading rebuilds it from the default.
        if (FilterGroup.IsDefaultGroup(group, out var defaultGroup))
        {
          handledIds.Add(group.Id);

          if (group.Equals(defaultGroup))
          {
            if (_groupStates.ContainsKey(group.Id))
              _groupStates.Remove(group.Id);

            continue;
          }

          // If the filters still match the default, only something like the name changed, so it is
          // marked Renamed; otherwise it is marked Changed.
          SetGroupState(group.Id, group.Filters.SequenceEqual(defaultGroup.Filters)
            ? FilterGroupStateEnum.Renamed
            : FilterGroupStateEnum.Changed);
        }

        groupsToSave.Add(group);
      }

      // Each default id missing from the current list, for example a default the user deleted, is
      // marked Removed so loading does not add it back.
      FilterGroup.DefaultGroups.Where(g => !handledIds.Contains(g.Key))
        .Apply(g => SetGroupState(g.Key, FilterGroupStateEnum.Removed));

      // States and groups are written under separate keys; LoadFilters reads them back from the
      // same two keys.
      _persistentService.SetValue("states", _groupStates.Values);
      _persistentService.SetValue("groups", groupsToSave);
    }

    #endregion

    #region Private Functions

    private IEnumerable<FilterGroup> LoadFilters(
      out IEnumerable<FilterGroupState> states)
    {
      var statesResult = _persistentService.GetValue<IEnumerable<FilterGroupState>>("states");
      var groupsResult = _persistentService.GetValue<IEnumerable<FilterGroup>>("groups");

      var newDefaultGroups = FilterGroup.NewDefaultGroups().ToList();

      // A failed or null states read gives an empty list, so every default then counts as having
      // no state.
      states = statesResult.IsSuccess && statesResult.Value is not null
        ? statesResult.Value
        : new List<FilterGroupState>(0);

      // If the groups cannot be read, only fresh defaults are returned, and the user is warned
      // only when the status is Fatal.
      if (!groupsResult.IsSuccess)
      {
        if (groupsResult.Status == PersistentResultStatus.Fatal)
          _notificationService.Notify(Resources.Filters_Error_LoadFilters, "",
            Core.Notifications.NotificationType.Warning);

        return newDefaultGroups;
      }

      var groups = new List<FilterGroup>();
      var defaultGroups = newDefaultGroups.ToDictionary(g => g.Id, g => g);
      var loadedStates = states.ToDictionary(c => c.GroupId, c => c);

      // Defaults with no state or an Unchanged state are added up front; Renamed, Changed and
      // Removed defaults are left out here and come back only from the saved list.
      groups.AddRange(newDefaultGroups.Where(g => !loadedStates.TryGetValue(g.Id, out var state) ||
                                                  state.State == FilterGroupStateEnum.Unchanged));

      // Example: a saved default marked Renamed keeps its saved name but takes the default's
      // current filters; a saved group with no id is added as it is; icons always come from the
      // default when one exists.
      foreach (var lGroup in groupsResult.Value ?? new List<FilterGroup>(0))
      {
        var sGroup = lGroup;

        if (!string.IsNullOrEmpty(lGroup.Id))
        {
          var groupState = loadedStates.TryGetValue(lGroup.Id, out var st)
            ? st.State
            : FilterGroupStateEnum.Changed;
          var defaultGroup = defaultGroups.TryGetValue(lGroup.Id, out var dg) ? dg : null;

          // A saved group with an id but no stored state is treated as Changed: the saved copy
          // stands as it is.
          sGroup.State = groupState;

          if (defaultGroup is not null)
            sGroup.Icon = defaultGroup.Icon;

          // A group marked Unchanged whose id has no current default is dropped.
          if (defaultGroup is null && groupState == FilterGroupStateEnum.Unchanged)
            continue;

          if (groupState == FilterGroupStateEnum.Renamed && defaultGroup is not null)
          {
            lGroup.Filters.Clear();
            lGroup.Filters.AddRange(defaultGroup.Filters);
          }
          else if (groupState == FilterGroupStateEnum.Unchanged && defaultGroup is not null)
            sGroup = defaultGroup;
        }

        groups.Add(sGroup);
      }

      return groups;
    }

    /// <summary>
    /// The existing state object is updated in place or a new one is added, so each group id has at
    /// most one entry.
    /// </summary>
    private void SetGroupState(string groupId, FilterGroupStateEnum state)
    {
      if (_groupStates.TryGetValue(groupId, out var gState))
      {
        gState.State = state;
      }
      else
      {
        _groupStates.Add(groupId, new FilterGroupState(groupId, state));
      }
    }

    #endregion

    #region Private Fields

    private readonly IPersistentService _persistentService;
    private readonly INotificationService _notificationService;
    private readonly List<FilterCollection> _consumerCollections;
    private readonly List<FilterGroup> _originGroups;
    private readonly Dictionary<string, FilterGroupState> _groupStates;

    #endregion
  }
}
