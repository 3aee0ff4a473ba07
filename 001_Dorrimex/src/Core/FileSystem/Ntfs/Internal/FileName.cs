namespace Dorrimex.Core.FileSystem.Ntfs.Internal
{
    /// <summary>
    /// One name of an MFT record and the record index of the folder holding it.
    /// </summary>
    public struct FileName
    {
        public FileName(string name, uint parentIndex)
        {
            Name = name;
            ParentIndex = parentIndex;
        }

        public string Name { get; }

        public uint ParentIndex { get; }
    }
}
