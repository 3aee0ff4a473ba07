using System;
using System.Collections.Generic;
using System.IO;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// One file or folder as a driver found it. Size is 0 for folders; a SkipCode marks an entry
    /// left out of the scan.
    /// </summary>
    public class FileSystemEntry
    {
        public string FullName { get; set; }

        public FileSystemEntry Parent { get; set; }

        public FileAttributes Attributes { get; set; }

        public ulong Size { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime ChangeTime { get; set; }

        public SkipCode? SkipCode { get; set; }

        public List<FileSystemRelation> Relations { get; } = new List<FileSystemRelation>();

        public override string ToString()
        {
            return FullName;
        }
    }
}
