using System.Collections.Generic;
using System.Threading;
using Dorrimex.Core.FileSystem.Foundation;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// A path on one device, collected by its explorer; with an enumerator the paths are listed
    /// first and the explorer only describes them.
    /// </summary>
    internal class FsLayer : IFsLayer
    {
        private readonly IFsExplorer _explorer;
        private readonly IFsEnumerator _enumerator;

        public FsLayer(string path, string deviceId, string driveLetter, IFsExplorer explorer, IFsEnumerator enumerator)
        {
            Path = path;
            DeviceId = deviceId;
            Disk = driveLetter;
            _explorer = explorer;
            _enumerator = enumerator;
        }

        public string Path { get; }

        public string DeviceId { get; }

        public string Disk { get; }

        public IReadOnlyList<FileSystemEntry> Collect(CollectingParameters collectingParameters, CancellationToken ct, IStageProgress progress)
        {
            return _enumerator != null
                ? _explorer.TraverseUp(_enumerator.EnumerateDown(Path, collectingParameters, ct, progress), ct, progress)
                : _explorer.TraverseDown(Path, collectingParameters, ct, progress);
        }
    }
}
