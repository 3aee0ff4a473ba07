/*
 * Fields read from one NTFS file record; BaseRecordIndex and Size are nullable, so a missing value
 * differs from zero.
 */
using System.IO;
using Dorrimex.Core.FileSystem.Ntfs.Internal;

namespace Dorrimex.Core.FileSystem.Ntfs
{
    public struct FileRecord
    {
        public FileName[] Names;
        public uint? BaseRecordIndex;
        public FileAttributes Attributes;
        public ulong? Size;
        public ulong CreationTime;
        public ulong ChangeTime;
        public byte[] Data;
        public byte[] Bitmap;
    }
}
