/*
 * Merges progress from several concurrent jobs into one overall percentage. Each NextJobProgress
 * call returns a Progress<T> tied to the next slot index. Its reports are stored in that slot, and
 * the overall value is the mean of all slots, with empty slots counting as zero. Overall values
 * that are NaN or lower than the last one reported are dropped, so the parent only ever sees
 * progress rise. Complete reports 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Interfaces;


namespace GartaTro.Collector.Common.Progress
{
    public class ConcurrentProgressHandler
    {
        /// <summary>
        /// The lock is static, so every handler instance takes the same one.
        /// </summary>
        private static readonly object _childrenProgressLock = new object();

        private IProgressDetails[] _childrenProgress;
        private readonly IProgress<IProgressDetails> _progress;
        private double _lastProgress;
        private int _currentJob;

        public IEnumerable<IProgressDetails> ChildrenProgress => _childrenProgress;
        public double Progress => _lastProgress;

        public ConcurrentProgressHandler(IProgress<IProgressDetails> progress, int concurrentJobs,
            ITrace debugProgressLogger)
        {
            _progress = progress;
            _childrenProgress = new IProgressDetails[concurrentJobs];
        }

        public IProgress<IProgressDetails> NextJobProgress()
        {
            lock (_childrenProgressLock)
            {
                // Past the count given to the constructor, slots grow one at a time. With 2 jobs
                // announced, a third call resizes the array to 3, so the mean is then divided by
                // 3.
                if (_currentJob >= _childrenProgress.Length)
                    Array.Resize(ref _childrenProgress, _currentJob+1);
            }

            var childProgress = new Progress<IProgressDetails>();
            var lastJob = _currentJob;
            // The index is copied into lastJob first, so each child keeps its own slot after
            // _currentJob moves on.
            childProgress.ProgressChanged += (s, e) => OnJobProgress(e, lastJob);
            _currentJob++;
            return childProgress;
        }

        public void Complete(string message)
        {
            UpdateProgress(message, 100);
        }

        private void OnJobProgress(IProgressDetails progress, int refStep)
        {
            if (refStep >= _childrenProgress.Length || refStep < 0) return;

            lock (_childrenProgressLock)
            {
                _childrenProgress[refStep] = progress;
                UpdateProgress();
            }
        }

        void UpdateProgress()
        {
            // For example, with slots at 50, 100 and empty, the result is (50+100+0)/3 = 50.
            var progress = _childrenProgress.Sum(p=>p?.ProgressPercentage??0) / _childrenProgress.Length;
            UpdateProgress("Overall Progress", progress);
        }

        void UpdateProgress(string message, double percentComplete)
        {
            if (double.IsNaN(percentComplete) || percentComplete < _lastProgress)
                return;
            _lastProgress = percentComplete;
            _progress?.Report(new ProgressDetails(message, percentComplete));
        }
    }
}
