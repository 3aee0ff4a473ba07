using System;
using Dorrimex.Framework.Conditions;

namespace Dorrimex.Core.FileSystem
{
    /// <summary>
    /// What a scan leaves out. Each exclusion is optional; patterns are checked against full
    /// names.
    /// </summary>
    internal class CollectingParameters
    {
        /// <summary>
        /// Only every n-th folder is reported as the progress message, so the message does not
        /// change faster than it can be read.
        /// </summary>
        public int ThinningFactor { get; set; }

        public ConditionGroup<string> ExcludedDirPatterns { get; set; }

        public ConditionGroup<string> ExcludedFilePatterns { get; set; }

        public ConditionGroup<Enum> ExcludedFileAttributes { get; set; }

        public ConditionGroup<long> ExcludedFileSizes { get; set; }
    }
}
