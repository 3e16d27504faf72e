/*
 * Keeps the latest progress state reported for each of a fixed set of keys and sums their totals.
 * All keys must be given to the constructor. Each key starts with no state, which counts as zero,
 * and each report replaces the previous state for its key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Progress
{
    /// <summary>
    /// This class is thread safe
    /// </summary>
    public class ProgressAggregator<TKey, TState> where TState : ProgressState<TState>
    {
        private readonly ConcurrentDictionary<TKey, TState> _progress;

        public ProgressAggregator(IEnumerable<TKey> keys)
        {
            Guard.ArgumentIsNotNull(keys, nameof(keys));

            // default(TState) is null because TState is a class; duplicate keys make the
            // ConcurrentDictionary constructor throw ArgumentException.
            var values = keys.Select(k => new KeyValuePair<TKey, TState>(k, default(TState)));

            _progress = new ConcurrentDictionary<TKey, TState>(values);
        }

        public int ReportProgress(TKey key, TState value)
        {
            // The object cast satisfies Guard's class constraint; value-type keys are boxed and
            // never fail this check.
            Guard.ArgumentIsNotNull((object)key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            if (!_progress.ContainsKey(key))
            {
                throw new ArgumentException($"The key '{key}' was not initialized, please pass it to the constructor.", nameof(key));
            }

            _progress[key] = value;

            return GetTotal();
        }

        public int GetTotal()
        {
            // Only Total is summed, not Completed; for example, states with totals 3 and 5 plus
            // one key not yet reported give 8.
            return _progress.Aggregate(0, (sum, item) => sum + (item.Value?.Total ?? 0));
        }
    }
}
