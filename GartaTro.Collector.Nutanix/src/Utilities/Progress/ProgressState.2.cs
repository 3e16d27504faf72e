/*
 * Mutable progress record whose counters are volatile, so other threads read fresh values; updates
 * are plain assignments, not atomic increments.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressState : IProgressDetails
    {
        private volatile int _total;
        private volatile int _completed;
        public int Completed
        {
            get => _completed;
            set => _completed = value;
        }
        public int Total
        {
            get => _total;
            set => _total = value;
        }
        public string Source { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Integer division happens before the result widens to double, so 3 of 8 gives 37, not
        /// 37.5.
        /// </summary>
        public double ProgressPercentage => _total > 2 ? (_completed * 100) / _total : _total;

        public ProgressState()
        {
        }
    }
}
