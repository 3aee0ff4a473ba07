namespace Dorrimex.Core
{
  internal class ProgressHelper
  {
    public static void ReportPercent(IStageProgress progress, int current, int total)
    {
      if (progress == null)
        return;
      int num1 = current * 100 / total;
      int num2 = (current - 1) * 100 / total;
      if (num1 <= num2)
        return;
      progress.ReportPercent(num1);
    }
  }
}
