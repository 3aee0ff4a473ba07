using System;

namespace Dorrimex.Framework
{
    /// <summary>
    /// ReportType says whether each reported value is a delta or a running total.
    /// </summary>
    internal interface IByteProgress : IProgress<long>
    {
        ByteReportType ReportType { get; }

        /// <summary>
        /// Gets or sets block size that determines how frequently progress will be reported.
        /// </summary>
        int BlockSize { get; set; }
    }
}
