/*
 * A step progress handler that forwards only a percentage to an IProgress<double>. It keeps the
 * last message and percentage itself and forwards a value only when the value moves forward.
 * Repeats within 0.00001 and lower values are dropped.
 */
using System;
using Collector.Common.Interfaces;

namespace Collector.Common.Progress
{
    public class StepProgressHandlerDouble : StepProgressHandlerBase
    {
        private readonly IProgress<double> _progress;
        private string _lastMessage;

        public override string LastMessageReported => _lastMessage;

        public override double LastPercentageReported => _lastPercent;

        private double _lastPercent = double.NaN;

        public StepProgressHandlerDouble(IProgress<double> progress, int steps, ITrace debugProgressLogger) : base(steps, debugProgressLogger)
        {
            _progress = progress;
        }

        protected override void Report( string message, double percentComplete )
        {
            // The message is kept even when the percentage that comes with it is dropped.
            if( message != null) {
                _lastMessage = message;
            }

            const double epsilon = 0.00001;
            // While _lastPercent is NaN, both this check and the next are false, so the first real
            // percentage is always accepted.
            if( Math.Abs(percentComplete - LastPercentageReported) < epsilon ) {
                return;
            }

            if( percentComplete < LastPercentageReported ) {
                return;
            }

            // A NaN percentage is not stored, so the previous percentage is forwarded again.
            if( !double.IsNaN(percentComplete)) {
                _lastPercent = percentComplete;
            }

            if (Config.ReportProgress)
            {
                Trace?.Debug($"{LastPercentageReported:#.##}% {LastMessageReported} ({CurrentStep}/{Steps})");
            }
            _progress?.Report(LastPercentageReported);
        }
    }
}
