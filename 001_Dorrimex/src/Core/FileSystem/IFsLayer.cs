/*
 * A scan root, known by path, device ID and disk, that collects its entries with cancellation and
 * progress.
 */
using System.Collections.Generic;
using System.Threading;

namespace Dorrimex.Core.FileSystem
{
    internal interface IFsLayer
    {
        string Path { get; }

        string DeviceId { get; }

        string Disk { get; }

        IReadOnlyList<FileSystemEntry> Collect(CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress);
    }
}
