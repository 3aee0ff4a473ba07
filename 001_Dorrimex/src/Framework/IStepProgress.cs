/*
 * Set the total step count, then report each step as it finishes.
 */
namespace Dorrimex.Framework
{
    internal interface IStepProgress
    {
        void ResetTotal(int stepsCount);

        void ReportNext();
    }
}
