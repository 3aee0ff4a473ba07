/*
 * Walks down from one path and returns the paths found, with cancellation and stage progress.
 */
using System.Collections.Generic;
using System.Threading;

namespace Dorrimex.Core.FileSystem.Foundation
{
    interface IFsEnumerator
    {
        IReadOnlyList<string> EnumerateDown(string path, CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress);
    }
}
