using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Dorrimex.Framework.Internal;

namespace Dorrimex.Framework.FileSystem
{
    /// <summary>
    /// Icons and type names as the Windows shell gives them.
    /// </summary>
    internal static class Shell
    {
        /// <summary>
        /// An existing path gets its own icon (an executable's, a drive's); a path that does not
        /// exist, such as ".exe", gets the icon and type registered for its extension.
        /// </summary>
        public static ShellFileInfo GetSFI(string path, bool isDir)
        {
            var flags = NativeMethods.SHGFI.Icon | NativeMethods.SHGFI.SmallIcon | NativeMethods.SHGFI.TypeName;
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                flags |= NativeMethods.SHGFI.UseFileAttributes;
            }

            return Get(path, isDir ? NativeMethods.FILE_ATTRIBUTE_DIRECTORY : NativeMethods.FILE_ATTRIBUTE_NORMAL, flags);
        }

        /// <summary>
        /// Icon and type of an ordinary folder.
        /// </summary>
        public static ShellFileInfo GetDefaultFolderInfo()
        {
            return Get("folder", NativeMethods.FILE_ATTRIBUTE_DIRECTORY,
                NativeMethods.SHGFI.Icon | NativeMethods.SHGFI.SmallIcon | NativeMethods.SHGFI.TypeName | NativeMethods.SHGFI.UseFileAttributes);
        }

        /// <summary>
        /// The icon handle the shell returns is copied into a managed icon and destroyed.
        /// </summary>
        private static ShellFileInfo Get(string path, uint attributes, NativeMethods.SHGFI flags)
        {
            var sfi = new NativeMethods.SHFILEINFO();
            var result = NativeMethods.SHGetFileInfo(path, attributes, ref sfi, (uint)Marshal.SizeOf(sfi), (uint)flags);
            if (result == IntPtr.Zero || sfi.hIcon == IntPtr.Zero)
            {
                throw new Win32Exception($"Unable to get shell info for \"{path}\".");
            }

            try
            {
                return new ShellFileInfo((Icon)Icon.FromHandle(sfi.hIcon).Clone(), sfi.szTypeName);
            }
            finally
            {
                NativeMethods.DestroyIcon(sfi.hIcon);
            }
        }
    }
}
