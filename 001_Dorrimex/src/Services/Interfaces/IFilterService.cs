using Dorrimex.Core.Filters;
using System.Collections.Generic;

namespace Dorrimex.Services.Interfaces
{
    /// <summary>
    /// UI edits reach the model through ChangeGroups and ChangeFilters and are written to disk only
    /// by SaveFilters.
    /// </summary>
    interface IFilterService
    {
        IReadOnlyCollection<FilterGroup> Groups { get; }
        FilterCollection DefaultUiCollection { get; }


        FilterCollection MakeUiCollection();
        /// <summary>
        /// True adds the group, false removes it.
        /// </summary>
        void ChangeGroups(bool addOrRemove, FilterGroup group); // UI->Model
        void ChangeFilters(bool addOrRemove, FilterGroup group, FilterElement filter); // UI->Model
        /// <summary>
        /// Sets the group's name and the display name of its container in every UI collection.
        /// </summary>
        void RenameGroup(FilterGroup group, string name); // UI->Model
        /// <summary>
        /// keepCustoms chooses whether custom entries survive the reset.
        /// </summary>
        void ResetDefaults(bool keepCustoms);
        void ResetDefaults(FilterGroup filterGroup);
        void SaveFilters(); // Model->Disk
    }
}
