namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// Link from an entry to another one: a child, or another name of the same file.
    /// </summary>
    public class FileSystemRelation
    {
        public FileSystemRelation(FileSystemEntry partner, RelationType type)
        {
            Partner = partner;
            Type = type;
        }

        public FileSystemEntry Partner { get; }

        public RelationType Type { get; }
    }
}
