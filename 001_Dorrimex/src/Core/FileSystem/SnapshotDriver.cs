using System;
using System.Collections.Generic;
using System.Threading;
using Dorrimex.Core.FileSystem.Foundation;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// Reads the entries of a saved snapshot file instead of the disk. The exclusions were
    /// applied when the snapshot was taken.
    /// </summary>
    internal class SnapshotDriver : IFsExplorer
    {
        private readonly IFileSystemSnapshot _snapshot;

        public SnapshotDriver(IFileSystemSnapshot snapshot)
        {
            _snapshot = snapshot;
        }

        public IReadOnlyList<FileSystemEntry> TraverseUp(IReadOnlyList<string> paths, CancellationToken ct, IStageProgress progress)
        {
            throw new NotSupportedException("A snapshot is loaded whole, not path by path.");
        }

        public IReadOnlyList<FileSystemEntry> TraverseDown(string path, CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress)
        {
            return _snapshot.Load(path);
        }
    }
}
