/*
 * Reports a percentage only when integer division moves it up. For example, with total 200,
 * current 3 gives 1, and current 2 also gave 1, so nothing is sent.
 */
namespace Dorrimex.Core
{
  internal class ProgressHelper
  {
    public static void ReportPercent(IStageProgress progress, int current, int total)
    {
      if (progress == null)
        return;
      int percent = current * 100 / total;
      int previousPercent = (current - 1) * 100 / total;
      if (percent <= previousPercent)
        return;
      progress.ReportPercent(percent);
    }
  }
}
