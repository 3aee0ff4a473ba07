/*
 * Wraps the WinForms folder browser behind a title, a start folder and a result path, and parents
 * it to a raw window handle through a small IWin32Window adapter. A null InitialDirectory becomes
 * an empty string. FileName is set only when the user confirms with OK, so after a cancel it keeps
 * any earlier value.
 */
using System;
using System.Windows.Forms;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Asks the user for a folder. FileName holds the chosen folder once ShowDialog returns true.
    /// </summary>
    internal sealed class FolderSelectDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public bool ShowDialog(IntPtr owner)
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty })
            {
                if (dialog.ShowDialog(new OwnerWindow(owner)) != DialogResult.OK)
                {
                    return false;
                }

                FileName = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
