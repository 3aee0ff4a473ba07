using System.IO;
using Dorrimex.Core;

namespace Dorrimex.Framework
{
    internal static class ElementBaseExtensions
    {
        /// <summary>
        /// Determines whether the file is executable.
        /// </summary>
        public static bool IsExecutable(this ElementBase element)
        {
            // A directory is never executable, even when its name ends in an executable extension.
            return !element.IsDir && Executables.Contains(Path.GetExtension(element.FullName));
        }
    }
}
