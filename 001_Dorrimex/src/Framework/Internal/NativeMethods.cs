/*
 * Declares the Win32 shell, window, GDI and kernel functions the program calls through P/Invoke,
 * with the flag enums, structs and constants they take. The shell group covers copy, move, delete
 * and rename operations, file icon and type lookups, verb execution, Recycle Bin queries and
 * emptying, and reading or writing Explorer view settings. The window group changes extended
 * styles and refreshes the frame so the change shows. The kernel group registers the process for
 * restart and reads a raw NTFS volume: a handle from CreateFile, geometry from DeviceIoControl,
 * then SetFilePointerEx and ReadFile. Field order and packing in each struct must match the native
 * layout, because the marshaler copies fields by position.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using System.Text;

#pragma warning disable SA1512 // Single-line comments should not be followed by blank line
#pragma warning disable SA1516 // Elements should be separated by blank line
#pragma warning disable SA1649 // File name should match first type name

namespace Dorrimex.Framework.Internal
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Value for SHFILEOPSTRUCT.wFunc; each SHFileOperation call takes exactly one of these,
        /// and FO_DELETE ignores pTo.
        /// </summary>
        internal enum FileOperationType : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }

        /// <summary>
        /// Bits OR'ed into SHFILEOPSTRUCT.fFlags, a 16-bit field, hence ushort. For example,
        /// FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT = 0x40 + 0x10 + 0x4 = 0x54 deletes to
        /// the Recycle Bin with no prompt and no progress window.
        /// </summary>
        [Flags]
        internal enum FileOperationFlags : ushort
        {
            FOF_SILENT = 0x0004,
            FOF_NOCONFIRMATION = 0x0010, // Don't prompt the user.
            /// <summary>
            /// With FO_DELETE, items go to the Recycle Bin instead of being erased, where the
            /// volume has one.
            /// </summary>
            FOF_ALLOWUNDO = 0x0040,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOERRORUI = 0x0400,
            /// <summary>
            /// Asks before permanently deleting an item that cannot go to the Recycle Bin, even
            /// when FOF_NOCONFIRMATION is set.
            /// </summary>
            FOF_WANTNUKEWARNING = 0x4000,
        }

        /// <summary>
        /// Passed to RegisterApplicationRestart to exclude restart cases. None keeps every case,
        /// and values combine; for example, NotOnPatch | NotOnReboot = 0xC.
        /// </summary>
        [Flags]
        public enum RestartRestrictions
        {
            None = 0,
            NotOnCrash = 0x1,
            NotOnHang = 0x2,
            NotOnPatch = 0x4,
            NotOnReboot = 0x8,
        }

        /// <summary>
        /// Flags for SHGetFileInfo's uFlags. The enum is int-based, so values are cast to uint at
        /// the call. LargeIcon is 0 and adds nothing when OR'ed in, so an icon is large unless
        /// SmallIcon is set.
        /// </summary>
        [Flags]
        internal enum SHGFI
        {
            /// <summary>
            /// Puts an icon handle in SHFILEINFO.hIcon; the caller must release it with
            /// DestroyIcon.
            /// </summary>
            Icon = 0x000000100,
            DisplayName = 0x000000200,
            TypeName = 0x000000400,
            Attributes = 0x000000800,
            IconLocation = 0x000001000,
            ExeType = 0x000002000,
            SysIconIndex = 0x000004000,
            LinkOverlay = 0x000008000,
            Selected = 0x000010000,
            Attr_Specified = 0x000020000,
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
            OpenIcon = 0x000000002,
            ShellIconSize = 0x000000004,
            PIDL = 0x000000008,
            /// <summary>
            /// SHGetFileInfo then answers from the path's extension and the dwFileAttributes
            /// argument, such as FILE_ATTRIBUTE_NORMAL or FILE_ATTRIBUTE_DIRECTORY, without
            /// touching the disk, so the path need not exist.
            /// </summary>
            UseFileAttributes = 0x000000010,
            AddOverlays = 0x000000020,
            OverlayIndex = 0x000000040,
        }

        /// <summary>
        /// Argument to ShellExecuteEx. Set cbSize to Marshal.SizeOf of this struct before the call;
        /// CharSet.Unicode makes every LPTStr field UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHELLEXECUTEINFO
        {
            internal int cbSize;
            /// <summary>
            /// Setting SEE_MASK_INVOKEIDLIST here lets lpVerb name verbs supplied by the item's
            /// shell context-menu handlers.
            /// </summary>
            internal uint fMask;
            internal IntPtr hwnd;

            [MarshalAs(UnmanagedType.LPTStr)]
            internal string lpVerb;

            [MarshalAs(UnmanagedType.LPTStr)]
            internal string lpFile;

            [MarshalAs(UnmanagedType.LPTStr)]
            internal string lpParameters;

            [MarshalAs(UnmanagedType.LPTStr)]
            internal string lpDirectory;

            internal int nShow;
            /// <summary>
            /// Receives a value greater than 32 when the call succeeds.
            /// </summary>
            internal IntPtr hInstApp;
            internal IntPtr lpIDList;

            [MarshalAs(UnmanagedType.LPTStr)]
            internal string lpClass;

            internal IntPtr hkeyClass;
            internal uint dwHotKey;
            internal IntPtr hIcon;
            internal IntPtr hProcess;
        }

        /// <summary>
        /// With Pack = 4, i64Size follows cbSize directly at offset 4, so the struct is 20 bytes.
        /// Set cbSize to that marshaled size before calling SHQueryRecycleBin32.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SHQUERYRBINFO32
        {
            public int cbSize;
            public Int64 i64Size;
            public Int64 i64NumItems;
        }

        /// <summary>
        /// With Pack = 8, four padding bytes follow cbSize, so i64Size sits at offset 8 and the
        /// struct is 24 bytes. Use this layout with SHQueryRecycleBin64.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct SHQUERYRBINFO64
        {
            public int cbSize;
            public Int64 i64Size;
            public Int64 i64NumItems;
        }

        /// <summary>
        /// Argument to SHFileOperation. pFrom and pTo may list several paths separated by null
        /// characters, and the list must end in two nulls; the marshaler adds only one, so callers
        /// append one more.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHFILEOPSTRUCT
        {
            internal IntPtr hwnd;

            [MarshalAs(UnmanagedType.U4)]
            internal FileOperationType wFunc;

            internal string pFrom;
            internal string pTo;
            internal FileOperationFlags fFlags;

            /// <summary>
            /// The shell sets this to true when the user cancels any part of the operation, so
            /// check it as well as the return code.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            internal bool fAnyOperationsAborted;

            internal IntPtr hNameMappings;
            /// <summary>
            /// Used only together with FOF_SIMPLEPROGRESS.
            /// </summary>
            internal string lpszProgressTitle;
        }

        /// <summary>
        /// Output of SHGetFileInfo; pass Marshal.SizeOf of this struct as cbSizeFileInfo. The
        /// marshaler reads exactly 260 and 80 UTF-16 characters into the two fixed-size string
        /// fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHFILEINFO
        {
            internal IntPtr hIcon;
            internal int iIcon;
            internal uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            internal string szTypeName;
        }

        /// <summary>
        /// Managed mirror of the shell's view settings for SHGetSetSettings. The native struct
        /// packs its options as one-bit fields, which C# cannot declare, so they live in flags_1
        /// and flags_2 and each property reads or writes one bit. Properties add no storage, so the
        /// layout stays eight 32-bit values, 32 bytes.
        /// </summary>
        public struct SHELLSTATE
        {
            /// <summary>
            /// Bit 0 is fShowAllObjects, and each following property takes the next bit, up to
            /// fNoNetCrawling at bit 16 (0x010000).
            /// </summary>
            public uint flags_1;
            public uint dwWin95Unused;
            public uint uWin95Unused;
            public int lParamSort;
            public int iSortDirection;
            public uint version;
            public uint uNotUsed;
            /// <summary>
            /// Holds the second run of one-bit options, from fSepProcess at bit 0 to fShowStatusBar
            /// at bit 6 (0x40).
            /// </summary>
            public uint flags_2;

            /// <summary>
            /// Every getter tests one bit, and every setter sets or clears it while leaving the
            /// other bits alone.
            /// </summary>
            public bool fShowAllObjects
            {
                get { return (flags_1 & 0x000001) == 0x000001; }
                // The u suffix keeps the complemented mask a uint; a plain ~0x000001 is an int,
                // and int & uint widens to long, which cannot be assigned back to flags_1.
                // Example: flags_1 = 0x3 AND ~0x1u (0xFFFFFFFE) gives 0x2.
                set
                {
                    if (value)
                        flags_1 |= 0x000001;
                    else
                        flags_1 &= (~0x000001u);
                }
            }

            public bool fShowExtensions
            {
                get { return (flags_1 & 0x000002) == 0x000002; }
                set
                {
                    if (value)
                        flags_1 |= 0x000002;
                    else
                        flags_1 &= (~0x000002u);
                }
            }

            /// <summary>
            /// This is bit 2 of flags_1, but its SSF mask bit is SSF_NOCONFIRMRECYCLE = 0x8000, so
            /// bit positions here and SSF mask values are separate numberings.
            /// </summary>
            public bool fNoConfirmRecycle
            {
                get { return (flags_1 & 0x000004) == 0x000004; }
                set
                {
                    if (value)
                        flags_1 |= 0x000004;
                    else
                        flags_1 &= (~0x000004u);
                }
            }

            public bool fShowSysFiles
            {
                get { return (flags_1 & 0x000008) == 0x000008; }
                set
                {
                    if (value)
                        flags_1 |= 0x000008;
                    else
                        flags_1 &= (~0x000008u);
                }
            }

            public bool fShowCompColor
            {
                get { return (flags_1 & 0x000010) == 0x000010; }
                set
                {
                    if (value)
                        flags_1 |= 0x000010;
                    else
                        flags_1 &= (~0x000010u);
                }
            }

            public bool fDoubleClickInWebView
            {
                get { return (flags_1 & 0x000020) == 0x000020; }
                set
                {
                    if (value)
                        flags_1 |= 0x000020;
                    else
                        flags_1 &= (~0x000020u);
                }
            }

            public bool fDesktopHTML
            {
                get { return (flags_1 & 0x000040) == 0x000040; }
                set
                {
                    if (value)
                        flags_1 |= 0x000040;
                    else
                        flags_1 &= (~0x000040u);
                }
            }

            public bool fWin95Classic
            {
                get { return (flags_1 & 0x000080) == 0x000080; }
                set
                {
                    if (value)
                        flags_1 |= 0x000080;
                    else
                        flags_1 &= (~0x000080u);
                }
            }

            public bool fDontPrettyPath
            {
                get { return (flags_1 & 0x000100) == 0x000100; }
                set
                {
                    if (value)
                        flags_1 |= 0x000100;
                    else
                        flags_1 &= (~0x000100u);
                }
            }

            public bool fShowAttribCol
            {
                get { return (flags_1 & 0x000200) == 0x000200; }
                set
                {
                    if (value)
                        flags_1 |= 0x000200;
                    else
                        flags_1 &= (~0x000200u);
                }
            }

            public bool fMapNetDrvBtn
            {
                get { return (flags_1 & 0x000400) == 0x000400; }
                set
                {
                    if (value)
                        flags_1 |= 0x000400;
                    else
                        flags_1 &= (~0x000400u);
                }
            }

            public bool fShowInfoTip
            {
                get { return (flags_1 & 0x000800) == 0x000800; }
                set
                {
                    if (value)
                        flags_1 |= 0x000800;
                    else
                        flags_1 &= (~0x000800u);
                }
            }

            public bool fHideIcons
            {
                get { return (flags_1 & 0x001000) == 0x001000; }
                set
                {
                    if (value)
                        flags_1 |= 0x001000;
                    else
                        flags_1 &= (~0x001000u);
                }
            }

            public bool fWebView
            {
                get { return (flags_1 & 0x002000) == 0x002000; }
                set
                {
                    if (value)
                        flags_1 |= 0x002000;
                    else
                        flags_1 &= (~0x002000u);
                }
            }

            public bool fFilter
            {
                get { return (flags_1 & 0x004000) == 0x004000; }
                set
                {
                    if (value)
                        flags_1 |= 0x004000;
                    else
                        flags_1 &= (~0x004000u);
                }
            }

            public bool fShowSuperHidden
            {
                get { return (flags_1 & 0x008000) == 0x008000; }
                set
                {
                    if (value)
                        flags_1 |= 0x008000;
                    else
                        flags_1 &= (~0x008000u);
                }
            }

            public bool fNoNetCrawling
            {
                get { return (flags_1 & 0x010000) == 0x010000; }
                set
                {
                    if (value)
                        flags_1 |= 0x010000;
                    else
                        flags_1 &= (~0x010000u);
                }
            }

            /// <summary>
            /// First bit of flags_2; its SSF mask bit is SSF_SEPPROCESS = 0x080000.
            /// </summary>
            public bool fSepProcess
            {
                get { return (flags_2 & 0x000001) == 0x000001; }
                set
                {
                    if (value)
                        flags_2 |= 0x000001;
                    else
                        flags_2 &= (~0x000001u);
                }
            }

            public bool fStartPanelOn
            {
                get { return (flags_2 & 0x000002) == 0x000002; }
                set
                {
                    if (value)
                        flags_2 |= 0x000002;
                    else
                        flags_2 &= (~0x000002u);
                }
            }

            public bool fShowStartPage
            {
                get { return (flags_2 & 0x000004) == 0x000004; }
                set
                {
                    if (value)
                        flags_2 |= 0x000004;
                    else
                        flags_2 &= (~0x000004u);
                }
            }

            public bool fAutoCheckSelect
            {
                get { return (flags_2 & 0x000008) == 0x000008; }
                set
                {
                    if (value)
                        flags_2 |= 0x000008;
                    else
                        flags_2 &= (~0x000008u);
                }
            }

            public bool fIconsOnly
            {
                get { return (flags_2 & 0x000010) == 0x000010; }
                set
                {
                    if (value)
                        flags_2 |= 0x000010;
                    else
                        flags_2 &= (~0x000010u);
                }
            }

            public bool fShowTypeOverlay
            {
                get { return (flags_2 & 0x000020) == 0x000020; }
                set
                {
                    if (value)
                        flags_2 |= 0x000020;
                    else
                        flags_2 &= (~0x000020u);
                }
            }

            public bool fShowStatusBar
            {
                get { return (flags_2 & 0x000040) == 0x000040; }
                set
                {
                    if (value)
                        flags_2 |= 0x000040;
                    else
                        flags_2 &= (~0x000040u);
                }
            }
        }

        /// <summary>
        /// Mask for SHGetSetSettings that selects which SHELLSTATE fields are read or written.
        /// Values combine; for example, SSF_SHOWALLOBJECTS | SSF_SHOWEXTENSIONS = 0x3 touches only
        /// those two. The uint base matches the native DWORD.
        /// </summary>
        [Flags]
        public enum SSF : uint
        {
            SSF_SHOWALLOBJECTS = 0x000001,
            SSF_SHOWEXTENSIONS = 0x000002,
            /// <summary>
            /// SSF_HIDDENFILEEXTS and SSF_SERVERADMINUI share 0x000004, so a mask with either
            /// selects both, and formatting that value prints only one of the two names.
            /// </summary>
            SSF_HIDDENFILEEXTS = 0x000004,
            SSF_SERVERADMINUI = 0x000004,
            SSF_SHOWCOMPCOLOR = 0x000008,
            SSF_SORTCOLUMNS = 0x000010,
            SSF_SHOWSYSFILES = 0x000020,
            SSF_DOUBLECLICKINWEBVIEW = 0x000080,
            SSF_SHOWATTRIBCOL = 0x000100,
            SSF_DESKTOPHTML = 0x000200,
            SSF_WIN95CLASSIC = 0x000400,
            SSF_DONTPRETTYPATH = 0x000800,
            SSF_MAPNETDRVBUTTON = 0x001000,
            SSF_SHOWINFOTIP = 0x002000,
            SSF_HIDEICONS = 0x004000,
            SSF_NOCONFIRMRECYCLE = 0x008000,
            SSF_FILTER = 0x010000,
            SSF_WEBVIEW = 0x020000,
            SSF_SHOWSUPERHIDDEN = 0x040000,
            SSF_SEPPROCESS = 0x080000,
            SSF_NONETCRAWLING = 0x100000,
            SSF_STARTPANELON = 0x200000,
            SSF_SHOWSTARTPAGE = 0x400000,
            SSF_AUTOCHECKSELECT = 0x800000,
            SSF_ICONSONLY = 0x1000000,
            SSF_SHOWTYPEOVERLAY = 0x2000000,
            SSF_SHOWSTATUSBAR = 0x4000000,
        }

        /// <summary>
        /// Attribute values for SHGetFileInfo's dwFileAttributes when SHGFI.UseFileAttributes is
        /// set; NORMAL stands for a plain file and DIRECTORY for a folder.
        /// </summary>
        internal const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        internal const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        /// <summary>
        /// nShow value for SHELLEXECUTEINFO.
        /// </summary>
        internal const int SW_SHOW = 5;
        internal const uint SEE_MASK_INVOKEIDLIST = 12;
        /// <summary>
        /// Message that sets a window's icon; wParam picks the small or big icon and lParam carries
        /// the icon handle.
        /// </summary>
        internal const uint WM_SETICON = 0x0080;
        /// <summary>
        /// Index for GetWindowLong and SetWindowLong that selects the extended style.
        /// WS_EX_DLGMODALFRAME gives a dialog frame; WS_EX_TOOLWINDOW gives a thin title bar and
        /// keeps the window off the taskbar.
        /// </summary>
        internal const int GWL_EXSTYLE = (-20);
        internal const int WS_EX_DLGMODALFRAME = 0x0001;
        internal const int WS_EX_TOOLWINDOW = 0x0080;
        /// <summary>
        /// Frame changes made with SetWindowLong show only after SetWindowPos with
        /// SWP_FRAMECHANGED. Combining it with the other three, 0x1 | 0x2 | 0x4 | 0x20 = 0x27,
        /// redraws the frame without moving, sizing or reordering the window.
        /// </summary>
        internal const int SWP_NOSIZE = 0x0001;
        internal const int SWP_NOMOVE = 0x0002;
        internal const int SWP_NOZORDER = 0x0004;
        internal const int SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// dwFlags for SHEmptyRecycleBin; all three together, 1 | 2 | 4 = 7, empty the bin with no
        /// prompt, progress window or sound.
        /// </summary>
        internal const int SHERB_NOCONFIRMATION = 0x00000001;
        internal const int SHERB_NOPROGRESSUI = 0x00000002;
        internal const int SHERB_NOSOUND = 0x00000004;
        /// <summary>
        /// The same HRESULT in two forms. As a uint it is 0x8000FFFF; an unchecked cast to int
        /// gives -2147418113, which compares directly with the int results of the shell imports
        /// below.
        /// </summary>
        internal const uint E_UNEXPECTED = 0x8000FFFF;
        internal const int E_UNEXPECTED_INT = unchecked((int)0x8000FFFF);

        /// <summary>
        /// Registers the running process so Windows restarts it with commandArgs after a crash,
        /// hang, update or reboot, except in the cases excluded by flags. It returns an HRESULT, 0
        /// on success, so SetLastError stays false. Windows restarts only a process that ran at
        /// least 60 seconds before failing.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = false)]
        public static extern int RegisterApplicationRestart([MarshalAs(UnmanagedType.BStr)] string commandArgs, RestartRestrictions flags);

        /// <summary>
        /// Frees a GDI object such as a bitmap handle; the garbage collector never frees these, so
        /// each created object needs exactly one call.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Runs the operation described by fileOp and returns 0 on success. The struct is passed by
        /// ref because the shell writes fAnyOperationsAborted and hNameMappings back into it.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);

        /// <summary>
        /// Fills psfi as uFlags ask; cbSizeFileInfo must be the marshaled size of SHFILEINFO. A
        /// zero return means failure, except with SHGFI.SysIconIndex, where the return is an image
        /// list handle.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbSizeFileInfo,
            uint uFlags);

        /// <summary>
        /// Returns false on failure; lpExecInfo is passed by ref so hInstApp and hProcess come back
        /// filled in.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// Frees an icon handle such as SHFILEINFO.hIcon; the handle is invalid afterwards, so make
        /// any copy of the icon first.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// A hook procedure returns this call's result to pass the event on to the next hook in the
        /// chain.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CallNextHookEx(
            IntPtr hhk,
            int nCode,
            UIntPtr wParam,
            IntPtr lParam);

        /// <summary>
        /// Reads a 32-bit window value. With GWL_EXSTYLE it returns the extended style, which
        /// callers OR with flags such as WS_EX_DLGMODALFRAME before passing it to SetWindowLong.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Returns the previous value, or 0 on failure.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        /// <summary>
        /// Both imports bind the same SHQueryRecycleBin entry point and differ only in the struct
        /// layout they marshal. Without a CharSet they bind the ANSI entry and pass pszRootPath as
        /// ANSI. A null or empty root queries the bins of all drives, and 0 means success.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin", SetLastError = true)]
        internal static extern int SHQueryRecycleBin32(string pszRootPath, ref SHQUERYRBINFO32 pSHQueryRBInfo);

        [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin", SetLastError = true)]
        internal static extern int SHQueryRecycleBin64(string pszRootPath, ref SHQUERYRBINFO64 pSHQueryRBInfo);

        /// <summary>
        /// Empties the bin for pszRootPath, or every bin when the path is null; hWnd parents any
        /// confirmation UI, and dwFlags takes the SHERB_ values.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        internal static extern int SHEmptyRecycleBin(IntPtr hWnd, string pszRootPath, uint dwFlags);

        /// <summary>
        /// The mount point must end with a backslash, as in C:\. The volume GUID path written back
        /// is about 49 characters, so a 50-character StringBuilder with cchBufferLength 50 is
        /// enough.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, [Out] StringBuilder lpszVolumeName, uint cchBufferLength);

        /// <summary>
        /// Reads the settings when bSet is false and writes them when it is true; dwMask picks the
        /// SHELLSTATE fields involved.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHGetSetSettings(ref SHELLSTATE lpss, SSF dwMask, bool bSet);

        /// <summary>
        /// CreateFile arguments for opening a volume: read access, sharing for both read and write
        /// (1 | 2 = 3) so others keep using the volume, and OPEN_EXISTING because a volume cannot
        /// be created.
        /// </summary>
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint FILE_SHARE_READ = 0x00000001;
        internal const uint FILE_SHARE_WRITE = 0x00000002;
        internal const uint OPEN_EXISTING = 3;
        /// <summary>
        /// Move method for SetFilePointerEx: the distance is an absolute byte offset from the start
        /// of the volume.
        /// </summary>
        internal const uint FILE_BEGIN = 0;
        /// <summary>
        /// Control code that makes DeviceIoControl fill NTFS_VOLUME_DATA_BUFFER; it fails on
        /// volumes that are not NTFS.
        /// </summary>
        internal const uint FSCTL_GET_NTFS_VOLUME_DATA = 0x00090064;

        /// <summary>
        /// Output of FSCTL_GET_NTFS_VOLUME_DATA. Every field is declared so the size passed to
        /// DeviceIoControl matches the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NTFS_VOLUME_DATA_BUFFER
        {
            /// <summary>
            /// Five longs, four uints and five more longs lay out with no padding, so
            /// Marshal.SizeOf gives 40 + 16 + 40 = 96 bytes, the nOutBufferSize to pass.
            /// </summary>
            internal long VolumeSerialNumber;
            internal long NumberSectors;
            internal long TotalClusters;
            internal long FreeClusters;
            internal long TotalReserved;
            internal uint BytesPerSector;
            /// <summary>
            /// Multiplying a cluster number by this gives a byte offset; for example, MftStartLcn
            /// 786432 × 4096 = 3221225472 for SetFilePointerEx.
            /// </summary>
            internal uint BytesPerCluster;
            internal uint BytesPerFileRecordSegment;
            internal uint ClustersPerFileRecordSegment;
            /// <summary>
            /// Bytes of the MFT in use; dividing by BytesPerFileRecordSegment gives the record
            /// count, for example 262144000 / 1024 = 256000.
            /// </summary>
            internal long MftValidDataLength;
            /// <summary>
            /// Cluster where the MFT starts; Mft2StartLcn points to its mirror copy.
            /// </summary>
            internal long MftStartLcn;
            internal long Mft2StartLcn;
            internal long MftZoneStart;
            internal long MftZoneEnd;
        }

        /// <summary>
        /// Opening a volume as "\\.\C:" needs administrator rights; reads from it must start and
        /// end on sector boundaries.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// The output is typed as NTFS_VOLUME_DATA_BUFFER, so this import serves only controls with
        /// that output. Pass IntPtr.Zero and 0 for the input; lpBytesReturned reports how many
        /// bytes were written.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DeviceIoControl(Microsoft.Win32.SafeHandles.SafeFileHandle hDevice, uint dwIoControlCode, IntPtr lpInBuffer,
            uint nInBufferSize, out NTFS_VOLUME_DATA_BUFFER lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// lpNewFilePointer returns the position reached, which equals liDistanceToMove when
        /// FILE_BEGIN is used.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetFilePointerEx(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, long liDistanceToMove, out long lpNewFilePointer, uint dwMoveMethod);

        /// <summary>
        /// Reads into lpBuffer from the current position. lpNumberOfBytesRead can be smaller than
        /// requested near the end of the volume; on false, call Marshal.GetLastWin32Error at once.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);
    }
}
