/*
 * Saves entry lists as snapshots, loads them from a file, and recognizes snapshot files.
 */
using System.Collections.Generic;

namespace Dorrimex.Core.FileSystem
{
    internal interface IFileSystemSnapshot
    {
        bool IsSnapshot(string filePath);

        void Save(IReadOnlyList<FileSystemEntry> entries);

        IReadOnlyList<FileSystemEntry> Load(string snapshotFile);
    }
}
