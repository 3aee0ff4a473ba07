/*
 * Kind of scan source: local folder, UNC path or snapshot file.
 */
namespace Dorrimex.Core.ScanSources
{
    internal enum SourceType
    {
        Folder,
        UncPath,
        Snapshot,
    }
}
