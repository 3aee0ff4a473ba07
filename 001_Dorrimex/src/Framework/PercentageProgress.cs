/*
 * Counts completed steps and reports the percentage done, limiting reports to about
 * MaxReportsCount per run while always reporting the final step. ResetTotal must be called before
 * ReportNext, because ReportNext divides the count by the step length that ResetTotal computes.
 */
using System;
using System.Threading;

namespace Dorrimex.Framework
{
    internal class PercentageProgress : SimpleProgress<decimal>, IStepProgress
    {
        private long _iterationCount;
        private long _iterationTotal;
        private decimal _iterationWeight;
        private int _iterationLength;

        private readonly object _syncObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="PercentageProgress"/> class.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="maxReportsCount">The maximum possible number of reports.</param>
        public PercentageProgress(Action<decimal> handler, int maxReportsCount = 100)
        : base(handler)
        {
            if (maxReportsCount <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxReportsCount));

            MaxReportsCount = maxReportsCount;
        }

        public int MaxReportsCount { get; }

        public void ResetTotal(int stepsCount)
        {
            if (stepsCount <= 0)
                throw new ArgumentOutOfRangeException(nameof(stepsCount));

            _iterationCount = 0;
            _iterationTotal = stepsCount;
            // With 250 steps and 100 maximum reports, the length is ceil(2.5) = 3 and each step
            // weighs 0.4%. Reports then go out at steps 3, 6, …, 249 and at 250, which makes 84 in
            // total.
            _iterationLength = (int) Math.Ceiling((decimal) stepsCount / MaxReportsCount);
            _iterationWeight = 100.0m / stepsCount;
        }

        public void ReportNext()
        {
            Interlocked.Increment(ref _iterationCount);
            // Besides every length-th step, the final step always reports, so a run ends at
            // exactly 100.00.
            if (_iterationCount % _iterationLength != 0 && _iterationCount != _iterationTotal)
                return;

            lock (_syncObj)
            {
                // The lock keeps reports from concurrent callers from interleaving. Step 3 of 250
                // reports 1.20.
                Report(Math.Round(_iterationWeight * _iterationCount, 2));
            }
        }
    }
}
