using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Properties;

namespace Dorrimex.Core
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Каждое отдельное свойство действительно может вызывать нарекания, однако их частое использование представляет оправданное откровение.")]
    internal sealed class FileDuplicatesGroup : DuplicatesGroupBase
    {
        /// <summary>
        /// Stamp identifies the shared content. Name, type, icon and extension come from the first
        /// file, and an empty sequence throws here.
        /// </summary>
        public FileDuplicatesGroup(string stamp, IEnumerable<FileElement> duplicateElements, DuplicateAccuracy accuracy)
            : base(duplicateElements, accuracy)
        {
            this.Stamp     = stamp;
            var first = this.Duplicates.First();
            this.Name      = first.Name;
            this.Type      = first.Type;
            this.Extension = first.Extension;
            if (first.HasIcon)
                this.CopyIcon(first);
        }

        /// <summary>
        /// Kept out of the constructor, so that groups can be made where the image library cannot
        /// be loaded (reading or setting Icon loads it); a first file without an icon leaves the
        /// group's icon null, as copying it would.
        /// </summary>
        private void CopyIcon(FileElement first)
        {
            this.Icon = first.Icon;
        }

        public string Stamp
        {
            get;
        }

        public string Extension
        {
            get;
        }

        public DateTime DateCreated
        {
            get; private set;
        }

        public string FullName
        {
            // A group has no single path, so a placeholder text is shown instead.
            get { return Resources.Fs_Undefined; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string Location
        {
            get { return Resources.Fs_Undefined; }
        }

        public bool Exists
        {
            get { return true; }
        }
    }
}
