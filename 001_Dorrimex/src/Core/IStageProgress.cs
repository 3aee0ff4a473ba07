/*
 * Receives stage names, percentages and messages; executorName is null when the caller omits it.
 */
namespace Dorrimex.Core
{
    internal interface IStageProgress
    {
        void ReportStage(string stageName, bool isIntermediate, string executorName = null);

        void ReportPercent(int percent);

        void ReportMessage(string message);
    }
}
