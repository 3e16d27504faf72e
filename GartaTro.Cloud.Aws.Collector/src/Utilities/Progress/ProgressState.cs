/*
 * Counts completed steps against a total for one unit of work, using volatile fields and
 * Interlocked updates so several threads can report. Subclasses pass themselves as T so that the
 * fluent methods return the derived type. The percentage is derived on each read from the two
 * counters.
 */
using System.Diagnostics;
using System.Threading;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Progress
{
    /// <summary>
    /// Thread safe object containing progress information
    /// Designed to be inherited from by a child class
    /// </summary>
    public abstract class ProgressState<T> where T : ProgressState<T>
    {
        private volatile int _completed;
        private volatile int _total;

        protected ProgressState(int total = 0)
        {
            _total = total;
        }

        public int Completed => _completed;

        public int Total
        {
            get => _total;
            // Exchange publishes the new total atomically.
            set => Interlocked.Exchange(ref _total, value);
        }

        public int ProgressPercentage
        {
            get
            {
                // With no total yet, 0 is returned instead of dividing by zero.
                if (_total <= 0)
                {
                    return _total;
                }

                // Integer division truncates: 3 completed out of 8 gives 300 / 8 = 37.
                return _completed * 100 / _total;
            }
        }

        public T IncrementCompleted()
        {
            // Interlocked.Increment keeps concurrent increments from being lost.
            Interlocked.Increment(ref _completed);
            EnsureCompletedLessThanTotal();
            // Casting this to T returns the derived instance, so calls can be chained.
            return this as T;
        }

        public T IncrementCompleted(int total)
        {
            // The total is replaced, not added to, before one more completion is counted.
            _total = total;

            return IncrementCompleted();
        }

        public T SetFull()
        {
            // Both counters become 100, so the percentage reads 100 whatever the earlier total
            // was.
            _total = _completed = 100;
            return this as T;
        }

        /// <summary>
        /// Calls to this check are removed from builds without the DEBUG symbol, so exceeding the
        /// total throws only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        void EnsureCompletedLessThanTotal()
        {
            if (Completed > Total)
            {
                throw new System.InvalidOperationException("Completed is more than Total.  Ensure you are incrementing total as appropriate.");
            }
        }
    }
}
