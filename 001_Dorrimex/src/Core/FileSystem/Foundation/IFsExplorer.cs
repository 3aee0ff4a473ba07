/*
 * Turns paths into FileSystemEntry lists: TraverseUp starts from a list of paths, TraverseDown
 * from one path under collecting parameters; both observe cancellation and report stage progress.
 */
using System.Collections.Generic;
using System.Threading;

namespace Dorrimex.Core.FileSystem.Foundation
{
    internal interface IFsExplorer
    {
        IReadOnlyList<FileSystemEntry> TraverseUp(IReadOnlyList<string> paths, CancellationToken ct, IStageProgress progress);

        IReadOnlyList<FileSystemEntry> TraverseDown(string path, CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress);
    }
}
