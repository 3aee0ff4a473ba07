/*
 * Saves a list of file system entries as one pipe-delimited line each in a time-stamped file under
 * the snapshot directory, and loads such a file back into entries with their Parent links
 * restored. Save writes each parent as a 1-based line number in the last column. Load first parses
 * every line, then resolves those numbers against the parsed list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorrimex.Framework.Logging;

namespace Dorrimex.Core.FileSystem
{
    using static File;
    /// <exclude />
    public class CsvFileSystemSnapshot : IFileSystemSnapshot
    {
        public const string SnapshotFileExtension = ".csv";
        private const char Delimiter = '|';
        private readonly ILogger _logger;
        private string _snapshotsDir;

        public CsvFileSystemSnapshot(ILogger logger, string snapshotsDir)
        {
            _logger = logger;
            _snapshotsDir = snapshotsDir;
        }

        public bool IsSnapshot(string filePath)
        {
            return Path.GetExtension(filePath)?.Equals(SnapshotFileExtension, StringComparison.OrdinalIgnoreCase) == true;
        }

        public void Save(IReadOnlyList<FileSystemEntry> entries)
        {
            // Entries are ordered by full-name length and indexed by full name. Two entries with
            // the same FullName make ToDictionary throw, and a Parent whose FullName is not in the
            // list makes the lookup below throw.
            var entriesList = entries.OrderBy(e => e.FullName.Length).ToList();
            var indexes = entriesList.Select((e, i) => new { e, i }).ToDictionary(a => a.e.FullName, a => a.i);
            // Creates the directory on the first save and keeps its full path for later saves.
            _snapshotsDir = Directory.Exists(_snapshotsDir) ? _snapshotsDir : Directory.CreateDirectory(_snapshotsDir).FullName;
            // The file is named by local time to the second, so two saves within the same second
            // write to the same file.
            var outFile = Path.Combine(_snapshotsDir, $"{DateTime.Now:yyyyMMddTHHmmss}{SnapshotFileExtension}");
            WriteAllLines(outFile, entriesList.Select(e => Serialize(e, e.Parent == null ? null : (int?)indexes[e.Parent.FullName])));
            _logger.Debug($"Snapshot for \"{entries.Count}\" entries saved in \"{outFile}\".");
        }

        public IReadOnlyList<FileSystemEntry> Load(string snapshotFile)
        {
            var entries = ReadAllLines(snapshotFile).Select(line => (Deserialize(line, out var parentIndex), parentIndex)).ToList();
            foreach (var (entry, index) in entries)
            {
                // Parents are resolved only after all lines are parsed, so a parent may appear on
                // any line of the file.
                entry.Parent = index == null ? null : entries[index.Value].Item1;
            }
            return entries.Select(a => a.Item1).ToList();
        }

        private static string Serialize(FileSystemEntry entry, int? parentIndex)
        {
            var cols = entry.FullName + Delimiter
                       + entry.Attributes + Delimiter
                       + entry.Size + Delimiter;
            var dates = $"{entry.CreationTime.Ticks}{Delimiter}{entry.ChangeTime.Ticks}{Delimiter}";
            // There are seven columns. The parent index is stored plus one, so a parent at
            // position 0 is written as 1, and an entry without a parent leaves the last column
            // empty.
            return cols + dates + $"{entry.SkipCode}{Delimiter}{(parentIndex == null ? (int?)null : parentIndex + 1)}";
        }

        private static FileSystemEntry Deserialize(string line, out int? parentIndex)
        {
            var columns = line.Split(Delimiter);
            // Any other column count is rejected, including one caused by a full name that
            // contains the delimiter.
            if (columns.Length != 7)
            {
                throw new Exception("Unknown file snapshot csv format.");
            }
            // Undoes the plus-one from Serialize: "1" becomes index 0, and an empty column means
            // no parent.
            parentIndex = string.IsNullOrEmpty(columns[6]) ? (int?)null : int.Parse(columns[6]) - 1;
            var entry = new FileSystemEntry
            {
                FullName = columns[0],
                Attributes = (FileAttributes)Enum.Parse(typeof(FileAttributes), columns[1]),
                Size = ulong.Parse(columns[2]),
                CreationTime = new DateTime(long.Parse(columns[3])),
                ChangeTime = new DateTime(long.Parse(columns[4])),
                SkipCode = string.IsNullOrEmpty(columns[5]) ? (SkipCode?)null : (SkipCode)Enum.Parse(typeof(SkipCode), columns[5])
            };
            return entry;
        }
    }
}
