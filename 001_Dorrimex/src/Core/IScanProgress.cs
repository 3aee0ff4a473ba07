/*
 * Stage progress plus per-disk start and completion reports, keyed by disk letter.
 */
namespace Dorrimex.Core
{
    internal interface IScanProgress : IStageProgress
    {
        void ReportDiskStarted(string diskLetter);

        void ReportDiskCompleted(string diskLetter);
    }
}
