/*
 * Scan source of type Snapshot, shown under the snapshot caption resource.
 */
using Dorrimex.Properties;

namespace Dorrimex.Core.ScanSources
{
    internal sealed class SnapshotScanSource : ScanSource
    {
        public override SourceType Type => SourceType.Snapshot;

        public override string Name => Resources.ScanSource_Snapshot_Caption;
    }
}
