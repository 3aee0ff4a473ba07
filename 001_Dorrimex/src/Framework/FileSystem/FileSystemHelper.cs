using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Dorrimex.Framework.Internal;
using Microsoft.VisualBasic.FileIO;

namespace Dorrimex.Framework.FileSystem
{
    /// <summary>
    /// Shell actions on paths: properties dialog, deletion, opening.
    /// </summary>
    internal static class FileSystemHelper
    {
        /// <summary>
        /// Opens the shell's properties dialog for the path.
        /// </summary>
        public static void ShowFileProperties(string path)
        {
            var info = new NativeMethods.SHELLEXECUTEINFO
            {
                cbSize = Marshal.SizeOf(typeof(NativeMethods.SHELLEXECUTEINFO)),
                fMask = NativeMethods.SEE_MASK_INVOKEIDLIST,
                lpVerb = "properties",
                lpFile = path,
                nShow = NativeMethods.SW_SHOW
            };
            NativeMethods.ShellExecuteEx(ref info);
        }

        /// <summary>
        /// Deletes files and folders (with their contents), to the recycle bin or for good. A path
        /// that is already gone, e.g. inside a folder deleted before it, counts as deleted. Returns
        /// false when any path could not be deleted.
        /// </summary>
        public static bool DeleteFile(IEnumerable<string> paths, bool toBin)
        {
            var allDeleted = true;
            foreach (var path in paths)
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        if (toBin)
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                        }
                        else
                        {
                            Directory.Delete(path, true);
                        }
                    }
                    else if (File.Exists(path))
                    {
                        if (toBin)
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                        }
                        else
                        {
                            File.Delete(path);
                        }
                    }
                }
                catch (Exception)
                {
                    allDeleted = false;
                }
            }

            return allDeleted;
        }

        /// <summary>
        /// The type name the shell shows for the path, or defaultType when it gives none.
        /// </summary>
        public static string GetShellFileType(string path, string defaultType)
        {
            var sfi = new NativeMethods.SHFILEINFO();
            var result = NativeMethods.SHGetFileInfo(path, NativeMethods.FILE_ATTRIBUTE_NORMAL, ref sfi, (uint)Marshal.SizeOf(sfi),
                (uint)(NativeMethods.SHGFI.TypeName | NativeMethods.SHGFI.UseFileAttributes));
            return result != IntPtr.Zero && !string.IsNullOrEmpty(sfi.szTypeName) ? sfi.szTypeName : defaultType;
        }

        /// <summary>
        /// Opens the file with its associated program.
        /// </summary>
        public static bool TryOpenFile(string path)
        {
            try
            {
                Process.Start(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the folder holding the path in Explorer, with the path selected.
        /// </summary>
        public static bool TryOpenLocation(string path)
        {
            try
            {
                Process.Start("explorer.exe", $"/select,\"{path}\"");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
