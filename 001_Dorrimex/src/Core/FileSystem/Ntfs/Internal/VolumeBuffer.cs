using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Dorrimex.Framework.Internal;
using Microsoft.Win32.SafeHandles;

namespace Dorrimex.Core.FileSystem.Ntfs.Internal
{
    /// <summary>
    /// Reads a raw volume through a window of bytes (Value). A request outside the window reloads it
    /// from the requested offset, rounded down to a sector, with BufferSize bytes or more; a
    /// request inside it does not, so changes made to Value stay until the window moves.
    /// </summary>
    internal class VolumeBuffer : IDisposable
    {
        public const uint DefaultBufferSize = 1024 * 1024;

        /// <summary>
        /// Read alignment used when the volume is not NTFS and tells no sector size; it is a
        /// multiple of every common sector size.
        /// </summary>
        private const uint FallbackSectorSize = 4096;

        private readonly SafeFileHandle _handle;
        private ulong _bufferOffset;

        /// <summary>
        /// Opens the volume of a drive given as "C:" or "C:\". Needs administrator rights.
        /// </summary>
        public VolumeBuffer(string drive)
        {
            _handle = NativeMethods.CreateFile(@"\\.\" + drive.TrimEnd('\\'), NativeMethods.GENERIC_READ,
                NativeMethods.FILE_SHARE_READ | NativeMethods.FILE_SHARE_WRITE, IntPtr.Zero, NativeMethods.OPEN_EXISTING, 0, IntPtr.Zero);
            if (_handle.IsInvalid)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Unable to open volume \"{drive}\".");
            }

            VolumeSectorSize = NativeMethods.DeviceIoControl(_handle, NativeMethods.FSCTL_GET_NTFS_VOLUME_DATA, IntPtr.Zero, 0,
                out var volumeData, (uint)Marshal.SizeOf<NativeMethods.NTFS_VOLUME_DATA_BUFFER>(), out _, IntPtr.Zero)
                ? volumeData.BytesPerSector
                : FallbackSectorSize;
            BufferSize = DefaultBufferSize;
            Value = new byte[0];
        }

        public byte[] Value { get; private set; }

        /// <summary>
        /// Least number of bytes a reload reads; 0 reads only what is asked for.
        /// </summary>
        public uint BufferSize { get; set; }

        public uint VolumeSectorSize { get; }

        public uint VolumeClusterSize { get; set; }

        /// <summary>
        /// Makes sure the size bytes at offset are in Value and returns the index of offset there.
        /// </summary>
        public long GetPositionInBuffer(ulong offset, uint size)
        {
            var end = offset + Math.Max(size, 1u);
            if (Value.Length > 0 && offset >= _bufferOffset && end <= _bufferOffset + (ulong)Value.Length)
            {
                return (long)(offset - _bufferOffset);
            }

            var start = offset - offset % VolumeSectorSize;
            var length = Math.Max(end - start, BufferSize);
            length = (length + VolumeSectorSize - 1) / VolumeSectorSize * VolumeSectorSize;
            Value = ReadVolume(start, length);
            _bufferOffset = start;
            if (end > start + (ulong)Value.Length)
            {
                throw new IOException($"Unable to read {size} bytes at offset {offset}.");
            }

            return (long)(offset - start);
        }

        /// <summary>
        /// Reads a T laid out at offset.
        /// </summary>
        public T Read<T>(ulong offset)
        {
            var index = GetPositionInBuffer(offset, (uint)Marshal.SizeOf<T>());
            var pin = GCHandle.Alloc(Value, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(pin.AddrOfPinnedObject() + (int)index);
            }
            finally
            {
                pin.Free();
            }
        }

        public void Dispose()
        {
            _handle.Dispose();
        }

        /// <summary>
        /// Drops the window, so the next request reads again.
        /// </summary>
        protected void ResetBuffer()
        {
            Value = new byte[0];
        }

        /// <summary>
        /// Reads length bytes at offset; fewer when the volume ends first.
        /// </summary>
        protected virtual byte[] ReadVolume(ulong offset, ulong length)
        {
            return ReadPhysical(offset, (uint)length);
        }

        protected byte[] ReadPhysical(ulong offset, uint length)
        {
            var buffer = new byte[length];
            if (!NativeMethods.SetFilePointerEx(_handle, (long)offset, out _, NativeMethods.FILE_BEGIN) ||
                !NativeMethods.ReadFile(_handle, buffer, length, out var read, IntPtr.Zero))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Unable to read volume at offset {offset}.");
            }

            if (read < length)
            {
                Array.Resize(ref buffer, (int)read);
            }

            return buffer;
        }
    }
}
