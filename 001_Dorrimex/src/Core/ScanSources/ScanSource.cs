/*
 * Base for scan sources with validation and change notification, plus a factory that creates the
 * concrete source for each SourceType. CanRemove raises a change notification only when its value
 * actually changes.
 */
using System;
using Dorrimex.Framework.Validation;

namespace Dorrimex.Core.ScanSources
{
    internal abstract class ScanSource : ValidatablePropertyChangedBase
    {
        private bool _canRemove;

        public abstract SourceType Type { get; }

        public abstract string Name { get; }

        public static ScanSource Create(SourceType sourceType)
        {
            switch (sourceType)
            {
                case SourceType.Folder:
                    return new FolderScanSource();
                case SourceType.UncPath:
                    return new UncScanSource();
                case SourceType.Snapshot:
                    return new SnapshotScanSource();
                default:
                    // Any SourceType other than Folder, UncPath or Snapshot throws.
                    throw new ArgumentOutOfRangeException(nameof(sourceType), sourceType, null);
            }
        }

        public bool CanRemove
        {
            get => _canRemove;
            set
            {
                if (value == _canRemove)
                {
                    return;
                }
                _canRemove = value;
                this.NotifyOfPropertyChange(nameof(CanRemove));
            }
        }
    }
}
