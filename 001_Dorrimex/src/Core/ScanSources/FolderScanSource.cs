/*
 * Folder scan source whose Path is checked by DirectoryExistsValidation on every change. Equality
 * and hashing compare the path ignoring case, so "C:\A" and "c:\a" count as the same source in
 * collection Contains checks.
 */
using System;
using Dorrimex.Framework.Validation;
using Dorrimex.Properties;

namespace Dorrimex.Core.ScanSources
{
    internal sealed class FolderScanSource : ScanSource, IEquatable<FolderScanSource>
    {
        private string _path;

        public FolderScanSource()
        {
            // Validation runs once at construction, while the path is still null.
            Validate();
        }

        [DirectoryExistsValidation]
        public string Path
        {
            get => _path;
            set
            {
                // An unchanged value returns early, with no validation and no change notification.
                if (value == _path)
                {
                    return;
                }
                _path = value;
                ValidateProperty(value, nameof(Path));
                this.NotifyOfPropertyChange(nameof(Path));
            }
        }

        public override SourceType Type => SourceType.Folder;

        public override string Name => Resources.ScanSource_Folder_Caption;

        public bool Equals(FolderScanSource other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(_path, other._path, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return (obj is FolderScanSource) && Equals((FolderScanSource) obj);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so equal paths hash alike; a null
            // path hashes to 0.
            return _path == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_path);
        }
    }
}
