using System.Collections.Generic;
using Dorrimex.Framework.Conditions;
using Caliburn.Micro;

namespace Dorrimex.Core.FileTypes
{
    /// <summary>
    /// Marked obsolete. Any new use produces compiler warnings.
    /// </summary>
    [System.Obsolete]
    internal interface IFileTypeManager
    {
        /// <summary>
        /// Takes the serialized strings produced by the Get...SettingsString methods below, so the
        /// two formats must stay in step.
        /// </summary>
        void Initialize(string categoryStates, string userFileTypes, string excludedFiles, string excludedFolders);

        /// <summary>
        /// Gets user predefined file-type categories.
        /// </summary>
        IReadOnlyCollection<FileTypeCategory> Categories { get; }

        /// <summary>
        /// Gets the extended filter for excluded files (regular files and folders).
        /// </summary>
        BindableCollection<string> ExcludedFiles { get; }

        /// <summary>
        /// Gets the excluded folders filter.
        /// </summary>
        BindableCollection<string> ExcludedFolders { get; }

        /// <summary>
        /// Returns a new set of the extensions from every category.
        /// </summary>
        HashSet<string> GetAllIncludedExtensions();

        ConditionGroup<string> GetAllExcludedFiles();

        ConditionGroup<string> GetAllExcludedFolders();

        /// <summary>
        /// Replaces both exclusion lists with their default contents.
        /// </summary>
        void ResetExclusionsToDefaults();

        string GetCategoryStatesSettingsString();

        string GetExcludedFilesSettingsString();

        string GetExcludedFoldersSettingsString();

        string GetUserFileTypesSettingsString();
    }
}
