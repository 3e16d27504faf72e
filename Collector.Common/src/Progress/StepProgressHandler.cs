/*
 * A step progress handler that forwards full reports, with source, message and percentage, to an
 * IProgress<IProgressDetails>. The base class turns step changes and inner progress into calls to
 * Report(message, percent). This class stamps each call with the instance id and, under a lock and
 * according to Config, filters repeated and backward reports. It then records the last accepted
 * report and forwards it.
 */
using System;
using Collector.Common.Interfaces;

namespace Collector.Common.Progress
{
    public class StepProgressHandler : StepProgressHandlerBase
    {
        /// <summary>
        /// The last accepted report. It stays null until the first report arrives, which makes
        /// LastPercentageReported NaN until then.
        /// </summary>
        private IProgressDetails _lastProgress;
        private readonly IProgress<IProgressDetails> _progress;
        private readonly object _reportConcurrencyLock = new object();
        public override string LastMessageReported => _lastProgress?.Message;
        public override double LastPercentageReported => _lastProgress?.ProgressPercentage ?? double.NaN;

        public StepProgressHandler(IProgress<IProgressDetails> progress, int steps, ITrace debugProgressLogger) : base(steps, debugProgressLogger)
        {
            _progress = progress;
        }
        public StepProgressHandler(IProgress<IProgressDetails> progress, int steps, string stepMessage, ITrace debugProgressLogger) : base(steps, debugProgressLogger)
        {
            _progress = progress;

            // Reports the start of step 0 at once. _progress is assigned first, so this first
            // report is forwarded.
            NextStep(stepMessage);
        }

        protected override void Report(string message, double percentComplete)
        {
            Report(new ProgressDetails(InstanceId, message, percentComplete));
        }

        private void Report(IProgressDetails value)
        {
            lock( _reportConcurrencyLock ) { 
                if (value == null)
                {
                    return;
                }
                // Equals compares source, message and percentage, so a repeat is only a report
                // identical to the last accepted one.
                if( Equals(value,_lastProgress)) {
                    if (Config.LogDuplicateProgressReport)
                    {
                        Trace.Debug("Duplicate Progress report!");
                    }

                    if (Config.IgnoreDuplicateProgressReport)
                    {
                        return;
                    }
                }
                else if (_lastProgress != null)
                {
                    // A NaN percentage on either side makes this comparison false, so message-only
                    // reports are never treated as out of sequence. Example: after 62.5, a new
                    // 50.25 is dropped with the default settings.
                    if (value.ProgressPercentage < _lastProgress.ProgressPercentage)
                    {
                        if (Config.LogOutOfSequenceProgressReport)
                        {
                            Trace.Debug(
                                $"Out of sequence entry: source: {value.Source} msg: {value.Message} pct: {value.ProgressPercentage} has a lower progress than source: {_lastProgress.Source} msg: {_lastProgress.Message} pct: {_lastProgress.ProgressPercentage}");
                        }

                        if (Config.IgnoreOutOfSequenceProgressReport)
                        {
                            return; 
                        }
                    }
                    else
                    {
                        // A report with the same percentage but a different message is only
                        // logged, never dropped.
                        if (Math.Abs(value.ProgressPercentage - _lastProgress.ProgressPercentage) < 0.00001 && Config.LogDuplicatePctProgressReport)
                        {
                            Trace.Debug(
                                $"Duplicate progress: source: {value.Source} msg: {value.Message} pct: {value.ProgressPercentage} after source: {_lastProgress.Source} msg: {_lastProgress.Message} pct: {_lastProgress.ProgressPercentage}");
                        }
                    }
                }

                _lastProgress = value;

                if (Config.ReportProgress)
                {
                    Trace?.Debug($"{LastPercentageReported:#.##}% {LastMessageReported} ({CurrentStep}/{Steps})");
                }
            }

            // The report is forwarded after the lock is released, so the receiver runs without
            // holding it.
            _progress?.Report(value);
        }
    }
}
