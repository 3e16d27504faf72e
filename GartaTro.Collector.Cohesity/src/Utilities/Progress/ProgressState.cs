using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressState : IProgressDetails
    {
        /// <summary>
        /// The fields are volatile so readers on other threads see the latest counts. Updates are
        /// plain assignments, not atomic increments.
        /// </summary>
        private volatile int _total = 0;
        private volatile int _completed = 0;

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
        /// Integer division truncates, so 1 of 3 gives 33. When the total is 0 or less, the total
        /// itself is returned instead of a ratio.
        /// </summary>
        public double ProgressPercentage => _total > 0 ? (_completed*100) / _total : _total;
    }
}
