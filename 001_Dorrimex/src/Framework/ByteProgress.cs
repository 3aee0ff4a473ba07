/*
 * A byte-count progress reporter that passes its handler to the base type and carries a fixed
 * report type and a settable block size, 4,194,304 bytes by default.
 */
using System;

namespace Dorrimex.Framework
{
    internal class ByteProgress : SimpleProgress<long>, IByteProgress
    {
        public const int DefaultBlockSize = 4 * 1024 * 1024;

        public ByteProgress(ByteReportType reportType, Action<long> handler)
        : base(handler)
        {
            ReportType = reportType;
            BlockSize = DefaultBlockSize;
        }

        public ByteReportType ReportType { get; }
        public int BlockSize { get; set; }
    }
}
