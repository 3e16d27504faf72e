/*
 * Step-progress handler that forwards each report as an IProgressDetails object. The base class
 * turns step changes and inner progress into a message and an overall percentage, which arrive
 * here through Report. This class compares them, under a lock, with the last accepted report and
 * passes accepted ones to the caller's IProgress. Duplicate and backwards reports are dropped by
 * default, as set in Config.
 */
using System;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.Collector.Common.Progress
{
    public class StepProgressHandler : StepProgressHandlerBase
    {
        private readonly IProgress<IProgressDetails> _progress;
        private IProgressDetails _lastProgress;
        private readonly object _reportConcurrencyLock = new object();

        public StepProgressHandler(IProgress<IProgressDetails> progressReport, int steps, ITrace trace) : base(steps, trace)
        {
            _progress = progressReport;
        }

        public StepProgressHandler(IProgress<IProgressDetails> progress, int steps) : this(progress, steps, (ITrace)null)
        {
        }

        public StepProgressHandler(IProgress<IProgressDetails> progress, int steps, string stepMessage, ITrace debugProgressLogger) :
            base(steps, debugProgressLogger)
        {
            _progress = progress;
            // Starts the first step at construction; _progress is assigned first so this initial
            // report reaches the caller.
            NextStep(stepMessage);
        }

        /// <inheritdoc />
        public override string LastMessageReported => _lastProgress?.Message;

        /// <inheritdoc />
        public override double LastPercentageReported => _lastProgress?.ProgressPercentage ?? double.NaN;

        protected override void Report(string message, double percentComplete)
        {
            Report(new ProgressDetails(InstanceId,message, percentComplete));    
        }

        private void Report(IProgressDetails value)
        {

            // The lock keeps the comparison with _lastProgress and its update together when
            // several steps report at once.
            lock (_reportConcurrencyLock)
            {
                if (value == null) return;

                // Equality is whatever the details type defines through Equals; with the default
                // config a repeat is dropped and not forwarded.
                if (Equals(value, _lastProgress))
                {
                    if (Config.LogDuplicateProgressReport) Trace.Debug($"Duplicate Progress report!");
                    if (Config.IgnoreDuplicateProgressReport) return;
                }
                else if (_lastProgress != null)
                {
                    // A lower percentage than the last one is out of sequence, e.g. 40 after 55;
                    // by default it is dropped and _lastProgress is kept.
                    if (value.ProgressPercentage < _lastProgress.ProgressPercentage)
                    {
                        if (Config.LogOutOfSequenceProgressReport)
                            Trace.Debug(
                                $"Out of sequence entry: source: {value.Source} msg: {value.Message} pct: {value.ProgressPercentage} has a lower progress than source: {_lastProgress.Source} msg: {_lastProgress.Message} pct: {_lastProgress.ProgressPercentage}");

                        if (Config.IgnoreOutOfSequenceProgressReport)
                            return;
                    }
                    else if (Math.Abs(value.ProgressPercentage - _lastProgress.ProgressPercentage) < 0.00001)
                    {
                        if (Config.LogDuplicatePctProgressReport)
                            Trace.Debug(
                                $"Duplicate progress: source: {value.Source} msg: {value.Message} pct: {value.ProgressPercentage} after source: {_lastProgress.Source} msg: {_lastProgress.Message} pct: {_lastProgress.ProgressPercentage}");
                    }
                }

                _lastProgress = value;

                if (Config.ReportProgress){
                    Trace?.Debug($"{LastPercentageReported:#.##}% {LastMessageReported} ({CurrentStep}/{Steps})");
                }
            }

            // Forwarded after the lock is released, so the receiver runs without holding it.
            _progress?.Report(value);
        }


    }
}
