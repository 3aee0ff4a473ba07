using System.Collections.Generic;
using Dorrimex.Enums;

namespace Dorrimex.Core
{
    internal interface IStartupArgs
    {
        bool Update { get; }

        bool IsDemoMode { get; }

        bool Snapshot { get; }

        /// <summary>
        /// Null means the argument was not given, so the stored setting applies. This is distinct
        /// from an explicit false.
        /// </summary>
        bool? FindDuplicates { get; }

        DefaultView? DefaultView { get; }

        /// <summary>
        /// Settable so the parsed paths can be replaced after Init runs.
        /// </summary>
        IList<string> ScanPaths { get; set; }

        /// <summary>
        /// Parses command line arguments.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        void Init(string[] args);
    }
}
