namespace Calnovik.Shared.Reporting
{
    /// <summary> Encapsulates additional Dorrimex-specific metrics. </summary>
    public sealed class DorrimexMetricsPacket : MetricsPacket
    {
        /// <summary> Gets the unique application ID. </summary>
        public override byte AppId => 2;

        /// <summary> Get the user-friendly application name. </summary>
        public override string AppName => "Dorrimex";

        /// <summary> Gets how many source files were analyzed. </summary>
        public long AnalyzedFilesCount { get; set; }

        /// <summary> Gets how many redundant source files were identified and deleted. </summary>
        public long DeletedFilesCount { get; set; }

        /// <summary> Gets how much physical memory in MB was occupied by source files that were analyzed. </summary>
        public long AnalyzedMb { get; set; }

        /// <summary> Gets how much physical memory in MB was released by deleting source files that were considered redundant. </summary>
        public long ReleasedMb { get; set; }
    }
}
