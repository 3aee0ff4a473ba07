using System.Drawing;

namespace Dorrimex.Framework.FileSystem
{
    /// <summary>
    /// What the shell shows for a path: its small icon and its type name.
    /// </summary>
    internal sealed class ShellFileInfo
    {
        public ShellFileInfo(Icon icon, string type)
        {
            Icon = icon;
            Type = type;
        }

        public Icon Icon { get; }

        public string Type { get; }
    }
}
