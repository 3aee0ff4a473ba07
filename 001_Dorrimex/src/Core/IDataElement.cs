using System;
using System.Windows.Media;

namespace Dorrimex.Core
{
    /// <summary>
    /// This is a file descriptor.
    /// This class made to prevent FileSystemInfo class instantiating for avoiding poor performance, because
    /// FileSystemInfo constructor consumes a lot of time. This object should be accecible during scanning process.
    /// </summary>
    internal interface IDataElement : IPathElement
    {
        DataDirectory ParentDirectory { get; set; }

        string Type { get; }

        string Location { get; }

        DateTime DateCreated { get; }

        ImageSource Icon { get; }

        long Size { get; }

        string FormattedSize { get; }

        string Extension { get; }

        /// <summary>
        /// Used for caching icon.
        /// </summary>
        void GetTypeInfo();

        void ExtractAssignedIcon();
    }
}
