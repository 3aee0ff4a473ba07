/*
 * Groups duplicate files found under one DirectoryElement. The base constructor collects the files
 * and their total size, and the group then copies the directory's name and icon as they are at
 * that moment.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dorrimex.Enums;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    internal sealed class DirectoryDuplicatesGroup : DuplicatesGroupBase
    {
        public DirectoryDuplicatesGroup(DirectoryElement directory, IEnumerable<FileElement> duplicateElements, DuplicateAccuracy accuracy)
            : base(duplicateElements, accuracy)
        {
            this.Directory            = directory;
            // Starts empty; other groups are linked in from outside this class.
            this.LinkedDuplicateGroups = new BindableCollection<DuplicatesGroupBase>();
            this.Name     = this.Directory.Name;
            this.Icon     = this.Directory.Icon;
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays",
            Justification = "Отсылок на экз. класса.")]
        public DirectoryElement           Directory             { get;  }
        public BindableCollection<DuplicatesGroupBase> LinkedDuplicateGroups { get; }
    }
}
