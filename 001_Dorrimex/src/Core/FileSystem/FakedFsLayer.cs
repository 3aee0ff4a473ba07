using Dorrimex.Core.FileSystem.Foundation;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// Layer for demo mode: always walked down by its explorer, never by an enumerator.
    /// </summary>
    internal class FakedFsLayer : FsLayer
    {
        public FakedFsLayer(string path, string deviceId, string driveLetter, IFsExplorer explorer)
            : base(path, deviceId, driveLetter, explorer, null)
        {
        }
    }
}
