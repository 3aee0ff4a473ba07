/*
 * Gets small shell icons as System.Drawing icons, one for a given path and one for the default
 * folder, both through Shell.
 */
using System.Drawing;

namespace Dorrimex.Framework.FileSystem
{
    /// <summary>
    /// Small (16x16) shell icons.
    /// </summary>
    internal static class ShellIcon
    {
        public static Icon GetSmallIcon(string path)
        {
            return Shell.GetSFI(path, false).Icon;
        }

        public static Icon GetSmallFolderIcon()
        {
            return Shell.GetDefaultFolderInfo().Icon;
        }
    }
}
