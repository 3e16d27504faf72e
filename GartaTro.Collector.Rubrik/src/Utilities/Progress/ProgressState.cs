using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Progress
{
    [ExcludeFromCodeCoverage]
    public class ProgressState : IProgressDetails
    {
        /// <summary>
        /// These are volatile so that reads see the latest value from other threads. Increments
        /// made through the setters are still not atomic.
        /// </summary>
        private volatile int _total;
        private volatile int _completed;

        public ProgressState()
        {
        }

        public int Completed
        {
            get
            {
                return _completed;
            }

            set
            {
                _completed = value;
            }
        }

        public int Total
        {
            get
            {
                return _total;
            }

            set
            {
                _total = value;
            }
        }

        public string Source { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// This uses integer percent when total is above 0, for example 3 of 4 gives 75 and 1 of 3
        /// gives 33. Otherwise it returns the total itself.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                return _total > 0 ? _completed * 100 / _total : _total;
            }
        }
    }
}
