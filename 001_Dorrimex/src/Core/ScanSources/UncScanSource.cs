/*
 * Scan source of type UncPath, shown under the ScanSource_Unc_Caption resource.
 */
using Dorrimex.Properties;

namespace Dorrimex.Core.ScanSources
{
    internal sealed class UncScanSource : ScanSource
    {
        public override SourceType Type => SourceType.UncPath;

        public override string Name => Resources.ScanSource_Unc_Caption;
    }
}
