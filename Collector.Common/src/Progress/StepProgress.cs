/*
 * Ties a step number to the handler's callback and hands out IProgress adapters for work inside
 * that step. Each report from an adapter reaches the callback together with the step the adapter
 * was created for, so the handler can drop reports from steps that have already ended.
 */
using System;
using Collector.Common.Interfaces;

namespace Collector.Common.Progress
{
    public class StepProgress
    {
        private readonly Action<IProgressDetails,int> _onProgress;

        public int Step { get; }

        public StepProgress(Action<IProgressDetails,int> onProgress, int refStep)
        {
            _onProgress = onProgress;
            Step = refStep;
        }

        public IProgress<IProgressDetails> ToProgress()
        {
            // Progress<T> captures the SynchronizationContext that is current at this point and
            // raises ProgressChanged through it, or on the thread pool when there is none.
            var p = new Progress<IProgressDetails>();
            p.ProgressChanged += (s, e) =>
            {
                _onProgress(e, Step);
            };
            return p;
        }
        public IProgress<double> ToProgressDouble()
        {
            var p = new Progress<double>();
            p.ProgressChanged += (s, e) =>
            {
                // The double becomes a report with no message, clamped to 0–100.
                _onProgress(new ProgressDetails(e), Step);
            };
            return p;
        }
    }
}
