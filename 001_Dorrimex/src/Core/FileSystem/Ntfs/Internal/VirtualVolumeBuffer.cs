using System;
using System.IO;

namespace Dorrimex.Core.FileSystem.Ntfs.Internal
{
    /// <summary>
    /// A volume buffer whose offsets, once VirtualSpaceFragments is set, count within the clusters
    /// those fragments list (e.g. the MFT's data) instead of within the volume.
    /// </summary>
    internal class VirtualVolumeBuffer : VolumeBuffer
    {
        private Fragment[] _virtualSpaceFragments;

        public VirtualVolumeBuffer(string drive)
            : base(drive)
        {
        }

        /// <summary>
        /// Setting this drops the loaded window, since its offsets belonged to the former space.
        /// VolumeClusterSize must be set before reading through fragments.
        /// </summary>
        public Fragment[] VirtualSpaceFragments
        {
            get => _virtualSpaceFragments;
            set
            {
                _virtualSpaceFragments = value;
                ResetBuffer();
            }
        }

        /// <summary>
        /// Reads fragment by fragment; a read past the last fragment stops at its end.
        /// </summary>
        protected override byte[] ReadVolume(ulong offset, ulong length)
        {
            if (_virtualSpaceFragments == null || _virtualSpaceFragments.Length == 0)
            {
                return base.ReadVolume(offset, length);
            }

            using (var result = new MemoryStream())
            {
                ulong fragmentStart = 0;
                foreach (var fragment in _virtualSpaceFragments)
                {
                    var fragmentEnd = fragment.NextVcn * VolumeClusterSize;
                    if (length > 0 && offset >= fragmentStart && offset < fragmentEnd)
                    {
                        var count = Math.Min(length, fragmentEnd - offset);
                        var piece = ReadPhysical(fragment.Lcn * VolumeClusterSize + (offset - fragmentStart), (uint)count);
                        result.Write(piece, 0, piece.Length);
                        if ((ulong)piece.Length < count)
                        {
                            break;
                        }

                        offset += count;
                        length -= count;
                    }

                    fragmentStart = fragmentEnd;
                }

                return result.ToArray();
            }
        }
    }
}
